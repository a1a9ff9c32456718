/*
 * A list row for one position that holds a ChecklistHandler only when built from an activity and
 * an event helper; the other constructors leave that handler null.
 */
using System;

using Android.Content.Res;
using Android.Util;
using Android.Widget;

using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;

namespace Pelbevio.InTouch.Presentation.M4A.Views
{
	public class PositionItemView : LinearLayout
	{
		public PositionItemView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public PositionItemView(Android.App.Activity context, IChecklistEventHelper handlerHelper) : base(context)
		{
			ChecklistHelper = new ChecklistHandler(context, handlerHelper);
			ChecklistHelper.Padding = 0;
		}

		public PositionItemView(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public PositionItemView(Android.Content.Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		public IPosition Position { get; set; }

		internal ChecklistHandler ChecklistHelper { get; set; }

		public void Save()
		{
			// With no handler, Save does nothing; otherwise it asks the handler to read its data
			// with false.
			ChecklistHelper?.ReadData(false);
		}
	}
}
