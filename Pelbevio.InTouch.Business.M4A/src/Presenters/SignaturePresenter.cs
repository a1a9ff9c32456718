/*
 * Drives the signature screen. When communication connects, it shows a background image with
 * detail lines for the signature. A clear request rebuilds them on a background task with the
 * default image. A save request takes the drawn signature's bytes and either writes them into the
 * bundle's file for a checklist item or replaces the station's signature file. Detail lines come
 * from the station's signature data, with driver name, timestamp and parenthesised checklist
 * matchcodes filled in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Autofac;
using PCLStorage;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Contracts.M4A;
using IFile = Pelbevio.InTouch.InTouchService.Contracts.DataModel.IFile;

namespace Pelbevio.InTouch.Business.M4A.Presenters {
    public class SignaturePresenter : M4ATourPresenterBase {
        private readonly ISignatureInteraction signatureInteraction;
        private IChecklistStorage checklistStorage;
        private IFile signatureFile;

        /// <summary>
        /// The save and clear handlers are attached here and never detached in this class.
        /// </summary>
        public SignaturePresenter(IM4AInteraction interaction, IM4AServiceProvider serviceProvider): base(interaction, serviceProvider) {
            this.signatureInteraction = interaction.GetSubInteraction<ISignatureInteraction>();
            this.signatureInteraction.SaveRequest += this.SignatureInteractionSaveRequest;
            this.signatureInteraction.ClearRequest += this.SignatureInteractionClearRequest;
        }

        public IChecklistStorage ChecklistStorage {
            get {
                if (this.checklistStorage == null && this.Communication != null) {
                    // The storage is built from the bundle's StorageIdTag and StorageTypeTag. A
                    // blank id leaves it null, and it is retried on the next access.
                    string storageIdTag = this.BundleProxy.GetString(this.GetParameterBundle(), "Pelbevio.InTouch.Presentation.M4A.StorageIdTag");
                    if (!string.IsNullOrWhiteSpace(storageIdTag)) {
                        var storageType = (StorageType)this.BundleProxy.GetInt(this.GetParameterBundle(), "Pelbevio.InTouch.Presentation.M4A.StorageTypeTag");
                        this.checklistStorage = this.Communication.GetChecklistStorage(storageIdTag, storageType, this.ChecklistFromBundle);
                    }
                }

                return this.checklistStorage;
            }
        }

        protected override void SynchronizationOccurred() { }

        protected override void FileAdded() { }

        protected override void OnServiceConnect(Type serviceType, object service) {
            base.OnServiceConnect(serviceType, service);
            if (typeof(IInternetCommunication) == serviceType) {
                // Passing false keeps an existing background file when there is one.
                this.SetBackgroud(false);
            }
        }

        private void SignatureInteractionClearRequest(object sender, EventArgs e) {
            // Runs off the UI thread; SetBackgroud posts its UI updates back through
            // RunOnUiThread.
            Task.Factory.StartNew(() => this.SetBackgroud(true));
        }

        private async void SetBackgroud(bool @default) {
            if (this.Communication != null) {
                IFile backgroundFile = this.GetBackgroundFile();
                string[] signatureDetails = null;
                if (@default && backgroundFile != null) {
                    // On clear, the current background is deleted from storage unless it is the
                    // bundle's own file, compared by Guid. In both cases it is then replaced with
                    // the default.
                    if (this.signatureFile == null || this.signatureFile.Guid != backgroundFile.Guid) {
                        await this.FileStorage.RemoveFileAsync(backgroundFile, true);
                    }

                    backgroundFile = null;
                }

                // A background that is missing on disk also falls back to the vehicle's default.
                // Detail lines are resolved only in this branch, so an existing background is
                // shown with null details.
                if (backgroundFile == null || await FileSystem.Current.GetFileFromPathAsync(backgroundFile.FileName) == null) {
                    IVehicleSession session = this.Communication.GetVehicleSession();
                    if (session != null) {
                        backgroundFile = session.Vehicle.SignatureBackgroundFile();
                    }

                    signatureDetails = this.ResolveSignatureDetails(this.Station);
                }

                // The file is checked on disk again; if it is absent, null is passed so the screen
                // shows no background image.
                if (backgroundFile != null && await FileSystem.Current.GetFileFromPathAsync(backgroundFile.FileName) != null) {
                    this.RunOnUiThread(() => this.signatureInteraction.SetBackground(backgroundFile.FileName, signatureDetails));
                } else {
                    this.RunOnUiThread(() => this.signatureInteraction.SetBackground(null, signatureDetails));
                }
            }
        }

        /// <summary>
        /// Returns null when there is no station or no signature lines. Example: with a driver
        /// first name "First" and last name "Last", "by [drivername]" becomes "by First Last"
        /// because matching ignores case.
        /// </summary>
        private string[] ResolveSignatureDetails(IStation station) {
            if (station?.SignatureData != null && station.SignatureData.Lines != null) {
                var details = new List<string>();

                var driverNameRegex = new Regex(@"\[DRIVERNAME\]", RegexOptions.IgnoreCase);
                var timeStampRegex = new Regex(@"\[TIMESTAMP\]", RegexOptions.IgnoreCase);

                var session = this.Communication.GetVehicleSession();
                // With no session, both parts are empty and the name is a single space.
                string driverName = $"{session?.Driver.FirstName} {session?.Driver.LastName}";
                string now = DateTime.Now.ToString();
                foreach (var item in station.SignatureData.Lines) {
                    
                    string text = item.Value;
                    text = driverNameRegex.Replace(text, driverName);
                    text = timeStampRegex.Replace(text, now);
                    // Matchcodes are resolved after the tokens, so parentheses in the driver name
                    // or the timestamp would also be treated as matchcodes.
                    text = this.ResolveCheckListMatchcode(text);
                   
                    details.Add(text);
                }

                return details.ToArray();
            } else {
                return null;
            }
        }

        private void SignatureInteractionSaveRequest(object sender, EventArgs e) {
            using (var stream = new MemoryStream()) {
                this.signatureInteraction.Save(stream);
                // An empty stream means nothing was drawn, and nothing is saved.
                if (stream.Length != 0) {
                    // Saved before the screen closes (the activity finishes right after this request and its
                    // file storage goes with it); the file is written in the background.
                    this.SaveFile(stream.ToArray());
                }
            }
        }

        private void SaveFile(byte[] streamArray) {
            var station = this.Station;
            // With a checklist item, the bundle's file, set by GetBackgroundFile, is overwritten.
            // Otherwise the station's old signature file is removed and a new station file is
            // added.
            if (this.ChecklistItemFromBundle != null) {
                this.Log.DebugFormat("SaveFile add new file bytes {0}", streamArray.Length);
                this.FileStorage.WriteAsync(this.signatureFile, streamArray);
            } else {
                var file = this.GetBackgroundFile();
                if (file != null) {
                    this.FileStorage.RemoveFileAsync(file, true);
                }

                this.Log.DebugFormat("SaveFile add new file bytes {0}", streamArray.Length);
                // The new file is keyed by tour number, TaNr, a Delivery or Freight label from the
                // station type, and the station id.
                this.FileStorage.AddNewFileAsync(station.Tour.CarloTourNr, station.TaNr, string.Format("{0}", station.Type == StationType.Delivery ? StringType.Delivery : StringType.Freight), station.CarloStationId, FileType.StationParameter, false, streamArray);
            }
        }

        private IFile GetBackgroundFile() {
            Guid? fileId = this.BundleProxy.GetGuid(this.GetParameterBundle(), "Pelbevio.InTouch.Presentation.M4A.FileId");
            if (fileId != null) {
                // Sets signatureFile as a side effect whenever the bundle has a file id; SaveFile
                // and SetBackgroud rely on this call having run.
                this.signatureFile = this.FileStorage.GetFile((Guid)fileId);
            }

            if (this.ChecklistItemFromBundle != null) {
                return this.signatureFile;
            } else {
                IFile file = null;
                var station = this.Station;
                if (station != null) {
                    file = station.SignatureFile();
                }

                return file;
            }
        }

        /// <summary>
        /// replace matchcodes (...) with checklist values
        /// </summary>
        private string ResolveCheckListMatchcode(string text) {
            // The lazy match keeps groups apart, so "(a) x (b)" yields "(a)" and "(b)". Example:
            // "Temp (T1)", where item T1 has the value 4, becomes "Temp 4". Unknown codes become
            // empty, and every occurrence of a match is replaced.
            Regex regex = new Regex(@"\(.+?\)", RegexOptions.Singleline);
            var matches = regex.Matches(text);
            foreach (Match match in matches) {
                string itemValue = this.GetChecklistItemValue(match.Value.Trim(new[] { '(', ')' }));
                text = text.Replace(match.Value, itemValue);
            }

            return text;
        }

        /// <summary>
        /// Get checklist item value.
        /// </summary>
        private string GetChecklistItemValue(string checklistItemMatchcode) {
            if (this.ChecklistFromBundle != null) {
                // The matchcode is compared exactly and case-sensitively, and the first matching
                // item wins.
                IChecklistItem item = this.ChecklistFromBundle.Items.FirstOrDefault(i => string.Equals(i.Matchcode, checklistItemMatchcode));
                if (item != null && this.ChecklistStorage != null) {
                    // The value is formatted by the checklist storage using the local string
                    // provider; without a storage or an item, an empty string is returned.
                    return this.ChecklistStorage.GetItemValue(item, this.GetSubInteraction<ILocalStringProvider>());
                }
            }

            return string.Empty;
        }
    }
}
