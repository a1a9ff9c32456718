using System;
using System.Collections.Generic;
using System.Linq;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.DataAccess.Objects
{
    /// <summary>
    ///     Implementiert eine Nachricht an den Fahrer.
    /// </summary>
    public class Message : IMessage, ICreationTimestamp
    {
        /// <summary>
        /// Created lazily by AttachedFiles, so it stays null until first read.
        /// </summary>
        private IList<IFile> attachedFiles;

        /// <summary>
        ///     Gibt oder setzt den Guid.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        ///     Gibt oder setzt die Id.
        /// </summary>
        public Int32 Id { get; set; }

        /// <summary>
        ///     Gibt zur?ck/setzt die Identifikationsnummer des Fahrzeugs an
        ///     welches die Nachricht gesendet wurde.
        /// </summary>
        public Int32 VehicleId { get; set; }

        /// <summary>
        ///     Gibt den Text der Nachricht an.
        /// </summary>
        public String Text { get; set; }

        /// <summary>
        ///     Gibt den Vornamen des Fahrers der die Nachricht geschrieben hat.
        /// </summary>
        public String SenderFirstName { get; set; }

        /// <summary>
        ///     Gibt den Nachnamen des Fahrers der die Nachricht geschrieben hat.
        /// </summary>
        public String SenderLastName { get; set; }

        /// <summary>
        ///     Gibt an ob diese Nachricht vom Fahrzeug gesendet wurde oder
        ///     an dieses geschickt wurde.
        /// </summary>
        public Boolean FromVehicle { get; set; }

        /// <summary>
        ///     Gibt an, maßgebliche Id, welche vom Stapelrechner kommt.
        /// </summary>
        public Int64? CarloReference { get; set; }

        /// <summary>
        ///     Gibt zur?ck/setzt das Fahrzeug an welches diese Nachricht
        ///     gesendet wurde.
        /// </summary>
        public IVehicle Vehicle { get; set; }

        /// <summary>
        ///     Gibt den Status dieser Nachricht zur?ck.
        /// </summary>
        public IEnumerable<IMessageStatus> Messagestatuses { get; set; }

        /// <summary>
        /// Never null: the first read creates an empty list that later reads reuse.
        /// </summary>
        public ICollection<IFile> AttachedFiles => attachedFiles ?? (attachedFiles = new List<IFile>());

        /// <summary>
        /// Gibt den Zeitpunkt der letzen Änderung an
        /// </summary>
        public DateTime LastChangeTimestamp { get; set; }

        /// <summary>
        /// Gibt den Sender der Nachricht an
        /// </summary>
        public IVehicle Sender { get; set; }

        public DateTimeOffset Timestamp { get; set; }
        /// <summary>
        /// Always null for messages, whatever Timestamp holds.
        /// </summary>
        public DateTime? CreationTimestamp { get => null; set { } }

        /// <summary>
        /// Gibt den letzen Indikator an
        /// </summary>
        public MessageStatus Status { get; set; }

        /// <summary>
        /// Gibt an, ob die Nachricht eine Bestätigung benötigt
        /// </summary>
        public bool NeedsConfirmation { get; set; }

        /// <summary>
        /// Links the message to its vehicle and collects the company files whose MessageGuid equals
        /// this Guid.
        /// </summary>
        public void UpdateParent(IVehicle vehicle)
        {
            Vehicle = vehicle;

            // Files are appended without checking for ones already present, so calling this twice
            // on the same message lists each file twice.
            foreach (var file in Vehicle.Company.Files.Where(f =>f.MessageGuid == Guid))
            {
                AttachedFiles.Add(file);
            }
        }
        // Members of the current service contracts that the M4A server does not send.
        public string ProcessedByVersion { get; set; }
    }
}
