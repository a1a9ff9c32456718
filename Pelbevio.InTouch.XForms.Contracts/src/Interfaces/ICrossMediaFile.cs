/*
 * A media file with a path, a name and an optional document category; since it is IDisposable, its
 * owner disposes it.
 */
using System;
using System.IO;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface ICrossMediaFile : IDisposable
    {
        string Path { get; }
        string FileName { get; }
        long? DocumentCategoryId { get; set; }
        Stream GetStream();
    }
}
