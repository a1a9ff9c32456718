/*
 * One page of a document scan. It holds its source, bitmap, filter and rotation, detects and edits
 * the document corners, and draws itself onto a SkiaSharp canvas. It is IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelbevio.InTouch.XForms.Contracts.Enums;
using Pelbevio.InTouch.XForms.Utils.ImageProcessing;
using Pelbevio.InTouch.XForms.Utils.Views;
using SkiaSharp;

namespace Pelbevio.InTouch.XForms.Contracts.Interfaces
{
    public interface IDocumentPage : IDisposable
    {
        DocumentPageSource DocumentPageSource { get; }
        SmartBitmap Bitmap { get; }
        IPageFilter PageFilter { get; }
        int Degrees { get; }
        void Update(ICrossMediaFile file);
        Task DetectDocumentAsync();
        void SetRotatation(float degrees);
        /// <summary>
        /// SaveState and RestoreState take no arguments, so the page keeps the saved state itself.
        /// </summary>
        void SaveState();
        void RestoreState();
        /// <summary>
        /// The corner methods work in a display rect: CalculateTransformationRect derives one from
        /// a size, and UpdateRelativeCorners, GetCorners and GetTouchPoints take it.
        /// </summary>
        SKRect CalculateTransformationRect(SKSize size);
        void UpdateRelativeCorners(SKRect rect);
        IEnumerable<TouchPoint> GetCorners(SKRect rect);
        IEnumerable<TouchPoint> GetTouchPoints(SKRect rect);
        /// <summary>
        /// transformed defaults to true and quality to SKFilterQuality.Medium.
        /// </summary>
        void DrawPage(SKCanvas canvas, SKRect rect, SKBitmap bitmap, bool transformed = true, SKFilterQuality quality = SKFilterQuality.Medium);
    }
}
