/*
 * Keeps the log-on credentials, the web-service URL and a coarse log-on stage, persisted through
 * AppPreferences, plus two flags that decide whether the vehicle and driver identification and the
 * vehicle PIN are kept. StartAsync loads everything from preferences and then runs VerifyState,
 * which lowers the stored stage when the values that stage needs are missing. Setting AppState
 * resets or snapshots fields for the new stage and calls Save only when the stage really changes.
 * Halt and a changed configuration on data refresh also call Save. A value of -1 or an empty
 * string means "not set" and makes Save remove the matching preference.
 */
using System;
using System.Threading.Tasks;

using Pelbevio.InTouch.Contracts.Business;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.Mobile.Common;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Processes
{
    internal class LogOnDataStorage : DataRefreshTask, ILogOnDataStorage
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LogOnDataStorage));

        /// <summary>
        /// Backing field for AppState; it is written only through the setter, so a change of stage
        /// reaches Save.
        /// </summary>
        private LoginAppState appState;

        public LogOnDataStorage(IDataRepository dataRepository)
            : base(dataRepository)
        {
            // Default until LoadAttributes or a configuration refresh replaces it.
            ReassociateCompany = true;
        }

        /// <summary>
        /// Starts before LogOnProcess, which reads the stored log-on state when it starts.
        /// </summary>
        public override int Order => -1;

        public string WebserviceUrl { get; set; }

        public int CompanyIdentification { get; set; }

        public int CompanyPin { get; set; }

        public string VehicleIdentification { get; set; }

        public string DriverIdentification { get; set; }

        public int VehiclePin { get; set; }

        /// <summary>
        /// The Last* values are copied from the current identification in LoadAttributes and when
        /// the stage is set to VehicleDataProvided, and cleared when it is set to
        /// CompanyDataProvided.
        /// </summary>
        public string LastVehicleIdentification { get; set; }

        public string LastDriverIdentification { get; set; }

        public int LastVehiclePin { get; set; }

        public bool ReassociateCompany { get; set; }

        public LoginAppState AppState
        {
            get
            {
                return appState;
            }

            set
            {
                log.Debug(string.Format("AppState new state {0} current state {1}", value, appState));

                // The per-stage resets run on every assignment, even when the stage is unchanged,
                // so assigning Initial again still wipes the PINs and identifications; only Save
                // is skipped then.
                switch (value)
                {
                    // Initial forgets everything except CompanyIdentification and the Last*
                    // snapshot; -1 and empty strings are the unset markers that Save turns into
                    // removals.
                    case LoginAppState.Initial:
                        CompanyPin = -1;
                        VehicleIdentification = string.Empty;
                        VehiclePin = -1;
                        WebserviceUrl = null;
                        DriverIdentification = string.Empty;
                        SaveVehicleId = false;
                        SaveVehiclePersonalIdentificationNumber = false;
                        ReassociateCompany = true;
                        break;
                    case LoginAppState.CompanyDataProvided:
                        LastDriverIdentification = string.Empty;
                        LastVehiclePin = -1;
                        LastVehicleIdentification = null;
                        break;
                    case LoginAppState.VehicleDataProvided:
                        // ?? falls back only on null, so an empty identification replaces the
                        // snapshot, while the PIN falls back for any negative value: with
                        // VehiclePin -1 and LastVehiclePin 1234, the snapshot stays 1234.
                        LastDriverIdentification = DriverIdentification ?? LastDriverIdentification;
                        LastVehicleIdentification = VehicleIdentification ?? LastVehicleIdentification;
                        LastVehiclePin = VehiclePin >= 0 ? VehiclePin : LastVehiclePin;
                        break;
                    default:
                        log.Error(string.Format("ChangeAppState unknown state {0}", value));
                        break;
                }

                // The guard sits after the switch, so the field resets above happen regardless;
                // only the write to preferences depends on a real change.
                if (appState == value)
                {
                    return;
                }

                appState = value;

                Save();
            }
        }

        /// <summary>
        /// When false, Save removes the stored PIN instead of writing it.
        /// </summary>
        private bool SaveVehiclePersonalIdentificationNumber { get; set; }

        /// <summary>
        /// When false, Save removes the stored driver and vehicle identification instead of writing
        /// them.
        /// </summary>
        private bool SaveVehicleId { get; set; }

        public override async Task StartAsync()
        {
            await base.StartAsync();

            LoadAttributes();
        }

        public override void Halt()
        {
            // Saves before the base halt so the latest values are persisted even when the stage
            // did not change.
            Save();

            base.Halt();
        }

        protected override void DataRepositoryDataRefreshed(object sender, EventArgs eventArgs)
        {
            var config = Configuration;
            if (config != null)
            {
                // Read before the comparison so that a change of URL alone also triggers a Save.
                var newUrl = GetVehicleSession().Vehicle.Company.AlternativeRestClientUrl;

                // Only a difference in one of the four values copies them all and saves; an
                // unchanged refresh writes nothing.
                if (ReassociateCompany != config.ReassociateCompany
                    || SaveVehicleId != config.SaveVehicleId
                    || SaveVehiclePersonalIdentificationNumber != config.SaveVehiclePersonalIdentificationNumber
                    || WebserviceUrl != newUrl)
                {
                    ReassociateCompany = config.ReassociateCompany;
                    SaveVehicleId = config.SaveVehicleId;
                    SaveVehiclePersonalIdentificationNumber = config.SaveVehiclePersonalIdentificationNumber;
                    WebserviceUrl = newUrl;

                    Save();
                }
            }
        }

        private void LoadAttributes()
        {
            // Unset markers first; each Get below falls back to the same marker, except the string
            // reads, which fall back to null.
            CompanyIdentification = -1;
            CompanyPin = -1;
            VehicleIdentification = string.Empty;
            DriverIdentification = string.Empty;
            VehiclePin = -1;

            SaveVehicleId = AppPreferences.Get("19FDB406-E97D43B8-CEB5-4C68-934C-B608E5CA03B1", false);
            SaveVehiclePersonalIdentificationNumber = AppPreferences.Get("19FDB406-3CBAA8D9-396F-4376-9019-356A86D70B88", false);

            CompanyIdentification = AppPreferences.Get("19FDB406-E965229F-8397-433A-BCB1-856E63A24BEA", -1);
            CompanyPin = AppPreferences.Get("19FDB406-55FA0A86-BEEF-4214-86DB-2680B0234B94", -1);

            // Missing strings come back as null rather than empty; VerifyState and Save treat both
            // alike through IsNullOrEmpty.
            VehicleIdentification = AppPreferences.Get("19FDB406-5F5A4FC8-9D8F-44AF-94BC-F14EE14FF7B5", (string)null);
            DriverIdentification = AppPreferences.Get("19FDB406-63D2B445-94A4-48CD-819F-BEFD7F13E5E5", (string)null);

            VehiclePin = AppPreferences.Get("19FDB406-788B2100-0ABB-4EE0-A542-224C30ED580F", -1);
            ReassociateCompany = AppPreferences.Get("19FDB406-3BC93658-DC9F-4058-9897-8C5DFD53126F", true);

            WebserviceUrl = AppPreferences.Get("19FDB406-5D7F7A1A-E43D-4B8C-A8D9-82BA970F4F71", (string)null);

            // Seeds the Last* snapshot from the loaded values before AppState is assigned.
            LastDriverIdentification = DriverIdentification;
            LastVehicleIdentification = VehicleIdentification;
            LastVehiclePin = VehiclePin;

            // Assigning through the setter applies the stage resets: a stored Initial stage sets
            // CompanyPin and VehiclePin back to -1 and clears the identifications just loaded.
            // Save runs only if the stored stage differs from the field's current value.
            AppState = (LoginAppState)AppPreferences.Get("19FDB406-A96DDA30-4B61-4956-A57F-A56FD8716867", (int)LoginAppState.Initial);

            // Runs after the stage is loaded because it checks the values left after the resets;
            // for example, a CompanyDataProvided stage with CompanyPin -1 falls back to Initial.
            VerifyState();
        }

        private void VerifyState()
        {
            if (AppState == LoginAppState.Initial)
            {
                return;
            }

            // Any stage past Initial needs both company values; missing either drops straight to
            // Initial.
            if (CompanyIdentification == -1 || CompanyPin == -1)
            {
                AppState = LoginAppState.Initial;
                return;
            }

            // A vehicle stage is kept only if every value promised by an enabled save flag is
            // present. For example, SaveVehicleId true with VehicleIdentification null moves to
            // CompanyDataProvided; with both flags false the stage stays as loaded.
            if ((SaveVehicleId && (string.IsNullOrEmpty(DriverIdentification) || string.IsNullOrEmpty(VehicleIdentification)))
                || (SaveVehiclePersonalIdentificationNumber && VehiclePin < 0))
            {
                AppState = LoginAppState.CompanyDataProvided;
                return;
            }
        }

        /// <summary>
        /// Writes each value, or removes its preference when the value is unset or its save flag is
        /// off. AppState is written too, so the stage read on the next start matches the fields
        /// written here.
        /// </summary>
        private void Save()
        {
            AppPreferences.Save("19FDB406-E97D43B8-CEB5-4C68-934C-B608E5CA03B1", SaveVehicleId);
            AppPreferences.Save("19FDB406-3CBAA8D9-396F-4376-9019-356A86D70B88", SaveVehiclePersonalIdentificationNumber);

            // With the flag off, the identifications are removed even if present, so they are not
            // restored on the next start.
            if (SaveVehicleId)
            {
                AppPreferences.Save("19FDB406-63D2B445-94A4-48CD-819F-BEFD7F13E5E5", DriverIdentification);
                AppPreferences.Save("19FDB406-5F5A4FC8-9D8F-44AF-94BC-F14EE14FF7B5", VehicleIdentification);
            }
            else
            {
                AppPreferences.Remove("19FDB406-63D2B445-94A4-48CD-819F-BEFD7F13E5E5");
                AppPreferences.Remove("19FDB406-5F5A4FC8-9D8F-44AF-94BC-F14EE14FF7B5");
            }

            if (SaveVehiclePersonalIdentificationNumber)
            {
                AppPreferences.Save("19FDB406-788B2100-0ABB-4EE0-A542-224C30ED580F", VehiclePin);
            }
            else
            {
                AppPreferences.Remove("19FDB406-788B2100-0ABB-4EE0-A542-224C30ED580F");
            }

            AppPreferences.Save("19FDB406-3BC93658-DC9F-4058-9897-8C5DFD53126F", ReassociateCompany);

            if (CompanyIdentification != -1)
            {
                AppPreferences.Save("19FDB406-E965229F-8397-433A-BCB1-856E63A24BEA", CompanyIdentification);
            }
            else
            {
                AppPreferences.Remove("19FDB406-E965229F-8397-433A-BCB1-856E63A24BEA");
            }

            if (CompanyPin != -1)
            {
                AppPreferences.Save("19FDB406-55FA0A86-BEEF-4214-86DB-2680B0234B94", CompanyPin);
            }
            else
            {
                AppPreferences.Remove("19FDB406-55FA0A86-BEEF-4214-86DB-2680B0234B94");
                AppPreferences.Remove("19FDB406-5D7F7A1A-E43D-4B8C-A8D9-82BA970F4F71");
            }

            // A whitespace-only URL is removed rather than stored.
            if (!string.IsNullOrWhiteSpace(WebserviceUrl))
            {
                AppPreferences.Save("19FDB406-5D7F7A1A-E43D-4B8C-A8D9-82BA970F4F71", WebserviceUrl);
            }
            else
            {
                AppPreferences.Remove("19FDB406-5D7F7A1A-E43D-4B8C-A8D9-82BA970F4F71");
            }

            AppPreferences.Save("19FDB406-A96DDA30-4B61-4956-A57F-A56FD8716867", (int)AppState);

            // These trailing checks run after the flag branches, so an unset value is removed even
            // with its save flag on; for example, SaveVehicleId true with DriverIdentification
            // empty first writes the empty value, then removes it here.
            if (string.IsNullOrEmpty(DriverIdentification))
            {
                AppPreferences.Remove("19FDB406-63D2B445-94A4-48CD-819F-BEFD7F13E5E5");
            }

            if (VehiclePin == -1)
            {
                AppPreferences.Remove("19FDB406-788B2100-0ABB-4EE0-A542-224C30ED580F");
            }

            if (string.IsNullOrEmpty(VehicleIdentification))
            {
                AppPreferences.Remove("19FDB406-5F5A4FC8-9D8F-44AF-94BC-F14EE14FF7B5");
            }
        }
    }
}
