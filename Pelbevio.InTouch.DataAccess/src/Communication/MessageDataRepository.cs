/*
 * Keeps the driver's messages and their read statuses in the database and hands them to
 * synchronization. Creating a message adds it to the session and queues an outgoing record with
 * the current GPS position. Reading or acknowledging marks received messages Read and queues one
 * status record each. Each path that changes something saves first, then raises a data refresh and
 * a synchronization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.ObjectModel;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.Mobile.Common.Logger;
using Pelbevio.Mobile.Contracts;
using Pelbevio.Mobile.Contracts.Logger;

namespace Pelbevio.InTouch.DataAccess.Communication
{
    /// <summary>
    /// The messages of the session: new messages from the driver are added to the session and queued
    /// for upload together with their attachments; reading and acknowledging queue message statuses.
    /// </summary>
    internal class MessageDataRepository : IMessageDataRepository
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MessageDataRepository));

        private readonly IDatabase database;
        private readonly IDataRepositoryChangeTrigger changeTrigger;
        private readonly IGps gpsProvider;

        public MessageDataRepository(IDatabase database, IDataRepositoryChangeTrigger changeTrigger, IGps gpsProvider)
        {
            this.database = database;
            this.changeTrigger = changeTrigger;
            this.gpsProvider = gpsProvider;
        }

        public Task CreateNewMessageAsync(string message, IEnumerable<IFile> attachments = null)
        {
            return this.CreateNewChecklistMessageAsync(message, null, attachments);
        }

        public async Task CreateNewChecklistMessageAsync(string message, string checklistStoragePath, IEnumerable<IFile> attachments = null)
        {
            // Null means the database created no message; nothing is stored, queued or triggered
            // then.
            var newMessage = this.database.CreateMessage(Guid.NewGuid(), message, DateTime.UtcNow);
            if (newMessage == null)
            {
                log.Warn("CreateNewMessage without a session");
                return;
            }

            log.Debug($"CreateNewMessage guid:{newMessage.Guid} attachments:{attachments?.Count() ?? 0}");
            foreach (var file in attachments ?? Enumerable.Empty<IFile>())
            {
                // The file goes up with the message's Guid, so the server links it to the message.
                file.MessageGuid = newMessage.Guid;
                file.Transmitted = TransmissionStatus.Created;
                newMessage.AttachedFiles.Add(file);
            }

            // The outgoing record copies Guid, text, time and sender from the created message, so
            // both describe the same message.
            var vehicleMessage = this.database.VehicleMessageSet.Create(this.gpsProvider.Position.ToTuple());
            vehicleMessage.Guid = newMessage.Guid;
            vehicleMessage.Text = newMessage.Text;
            vehicleMessage.Timestamp = newMessage.Timestamp;
            vehicleMessage.SenderFirstName = newMessage.SenderFirstName;
            vehicleMessage.SenderLastName = newMessage.SenderLastName;
            vehicleMessage.ChecklistStoragePath = checklistStoragePath;
            await this.database.VehicleMessageSet.AddAsync(vehicleMessage);
            // Saving comes before the triggers below, so what they start finds the new message
            // stored.
            await this.database.FileSet.SaveAsync();
            await this.database.SaveAsync();
            this.changeTrigger.TriggerDataRefreshed(false);
            this.changeTrigger.TriggerSynchronization();
        }

        public IEnumerable<IMessage> AccessMessageData()
        {
            // Without a session or vehicle this is an empty sequence, never null.
            return this.database.VehicleSession?.Vehicle?.Messages ?? Enumerable.Empty<IMessage>();
        }

        public async Task AcknowledgeMessageAsync(Guid id)
        {
            // Only a message that still waits for confirmation is acknowledged.
            var message = this.AccessMessageData().FirstOrDefault(m => m.Guid == id && m.NeedsConfirmation);
            // An unknown Guid, or a message that no longer needs confirmation, changes nothing and
            // queues no status.
            if (message == null)
            {
                return;
            }

            message.NeedsConfirmation = false;
            // An acknowledgment is queued as a Read status with its acknowledgment flag set.
            await this.SetStatusAsync(new[] { message }, true);
        }

        public Task MessagesReadAsync(IEnumerable<IMessage> messages)
        {
            // Messages of the driver, and messages already read, get no status.
            return this.SetStatusAsync(messages?.Where(m => !m.FromVehicle && m.Status != MessageStatus.Read).ToList(), false);
        }

        private async Task SetStatusAsync(IList<IMessage> messages, bool acknowledgment)
        {
            if (messages == null || messages.Count == 0)
            {
                return;
            }

            // One GPS reading serves every status of the batch.
            var gps = this.gpsProvider.Position.ToTuple();
            foreach (var message in messages)
            {
                log.Debug($"Message read guid:{message.Guid} acknowledgment:{acknowledgment}");
                // The local status changes at once, so a later MessagesReadAsync filters this
                // message out.
                message.Status = MessageStatus.Read;
                var status = this.database.MessageStatusSet.Create(gps);
                status.Guid = message.Guid;
                status.Status = MessageStatus.Read;
                // Local time with its offset, unlike the UTC time given to new messages.
                status.Timestamp = DateTimeOffset.Now;
                status.Acknowledgment = acknowledgment;
                await this.database.MessageStatusSet.AddAsync(status);
            }

            // One save for the whole batch; a null or empty list has already returned without
            // saving or triggering.
            await this.database.SaveAsync();
            this.changeTrigger.TriggerDataRefreshed(false);
            this.changeTrigger.TriggerSynchronization();
        }
    }
}
