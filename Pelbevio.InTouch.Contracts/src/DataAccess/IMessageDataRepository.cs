/*
 * Creates messages with optional attachments, with one variant tying a message to a checklist
 * storage path, and lists existing messages, acknowledges them by Guid or marks them read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Contracts.DataAccess
{
	public interface IMessageDataRepository
	{
		Task CreateNewMessageAsync(string message, IEnumerable<IFile> attachments = null);

	    Task CreateNewChecklistMessageAsync(
	        string message,
	        string checklistStoragePath,
	        IEnumerable<IFile> attachments = null);

		IEnumerable<IMessage> AccessMessageData();

		Task AcknowledgeMessageAsync(Guid id);

		Task MessagesReadAsync(IEnumerable<IMessage> messages);
    }
}
