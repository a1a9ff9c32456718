/*
 * Tells Json.NET which concrete class to build when it meets a data-model interface type during
 * deserialization. A static table maps each interface to a factory. CanConvert claims only the
 * types in that table, and Create looks up the factory and returns a new empty object for the
 * serializer to populate. JsonSerializationHelper registers one instance of this converter on its
 * shared serializer.
 */
using Newtonsoft.Json.Converters;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Status;
using Pelbevio.Mobile.Contracts;
using System;
using System.Collections.Generic;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
    public sealed class InTouchDataModelConverter : CustomCreationConverter<object>
    {
        /// <summary>
        /// Keys are matched exactly, so a property declared with a concrete class or with an
        /// interface not listed here is not handled by this converter. Any new data-model interface
        /// needs an entry here, or Json.NET has no way to instantiate it. Each factory call returns
        /// a fresh instance.
        /// </summary>
        internal static readonly IDictionary<Type, Func<object>> Types = new Dictionary<Type, Func<object>>
        {
            { typeof(IVehicleSession), () => new VehicleSession() },
            { typeof(IDriver), () => new Driver() },
            { typeof(IVehicle), () => new Vehicle() },
            { typeof(ICompany), () => new Company() },
            { typeof(IMessage), () => new Message() },
            { typeof(IProblemMessage), () => new ProblemMessage() },
            { typeof(ITour), () => new Tour() },
            { typeof(IStation), () => new Station() },
            { typeof(IPosition), () => new Position() },
            { typeof(IFile), () => new File() },
            { typeof(ITourExtraInfo), () => new TourExtraInfo() },
            { typeof(IStationExtraInfo), () => new StationExtraInfo() },
            { typeof(IWaypoint), () => new Waypoint() },
            { typeof(ILoadingUnit), () => new LoadingUnit() },
            { typeof(ISscc), () => new Sscc() },
            { typeof(ISsccExtraInfo), () => new SsccExtraInfo() },
            { typeof(IReportValue), () => new ReportValue() },
            { typeof(IDetailXml), () => new DetailXml() },
            { typeof(IDetailXmlDynText), () => new DetailXmlDynText() },
            { typeof(IInTouchConfiguration), () => new InTouchConfiguration() },
            { typeof(IChecklist), () => new InTouchConfigurationChecklist() },
            { typeof(IChecklistItem), () => new InTouchConfigurationChecklistItem() },
            { typeof(IStationConfiguration), () => new StationConfiguration() },

            { typeof(IPushNotificationSettings), () => new PushNotificationSettings() },
            { typeof(ISccConfiguration), () => new SccConfiguration() },
            { typeof(IGenericStatus), () => new StatusAcknowledge() },

            { typeof(ICheckListData), () => new CheckListData() },
            { typeof(ICheckListDataItem), () => new CheckListDataItem() },
            { typeof(IInTouchLink), () => new InTouchLink() },
            { typeof(IInTouchDocumentCategoryAssignment), () => new InTouchDocumentCategoryAssignment() },
        };

        /// <summary>
        /// Both checks must pass. The base CustomCreationConverter&lt;object&gt; check tests
        /// assignability to object, so it accepts any type, and the table lookup is what actually
        /// limits the converter.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return Types.ContainsKey(objectType) && base.CanConvert(objectType);
        }

        /// <summary>
        /// The serializer only reaches this for types CanConvert accepted, so the key is present.
        /// Calling it directly with an unlisted type throws KeyNotFoundException.
        /// </summary>
        public override object Create(Type objectType)
        {
            Func<object> constructor = Types[objectType];
            return constructor();
        }
    }
}
