/*
 * Identifies a file by its Guid, on top of the BaseDto session and position fields.
 */
using System;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  public sealed class DeleteFileRequestDto : BaseDto
  {
    public Guid Guid { get; set; }
  }
}
