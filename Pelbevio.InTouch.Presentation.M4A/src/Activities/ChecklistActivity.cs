using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Java.IO;
using Pelbevio.InTouch.Business.M4A.Presenters;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.Contracts.Presentation;
using Pelbevio.InTouch.InTouchService.Contracts.Configuration;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.Presentation.M4A.Views;
using Pelbevio.Mobile.Forms.UI;
using Resource = Pelbevio.InTouch.Presentation.Common.Resource;

namespace Pelbevio.InTouch.Presentation.M4A.Activities
{
    /// <summary>
    /// Activity class for a Checklist.
    /// </summary>
    [Activity(Label = "@string/Checklist_Label", WindowSoftInputMode = SoftInput.AdjustResize)]
    [ServiceBind(typeof(InTouchService))]
    [Presenter(typeof(ChecklistPresenter))]
    public class ChecklistActivity : GpsConnectionActionBarActivity, IChecklistInteraction, IChecklistEventHelper
    {
        /// <summary>
        /// The caller id for the date dialog.
        /// </summary>
        private const int DateDialogId = 201602062;

        /// <summary>
        /// The caller id for the time dialog.
        /// </summary>
        private const int TimeDialogId = 201602063;

        /// <summary>
        /// Last filename
        /// </summary>
        private Guid lastFile;

        /// <summary>
        /// OK button.
        /// </summary>
        private Button buttonOk;

        /// <summary>
        /// Back bytton.
        /// </summary>
        private Button buttonBack;

        /// <summary>
        /// Panel holding the checklist elements.
        /// </summary>
        private ViewGroup mainPanel;

        /// <summary>
        /// Stores last used DateTimeView for edit.
        /// </summary>
        private CheckListDateTimeView pickerCaller;

        /// <summary>
        /// Assigned datetime for running picker.
        /// </summary>
        private DateTime pickerDateTime;

        /// <summary>
        /// Cached picker instance, create once to have fast startup.
        /// </summary>
        private DatePickerDialog datePickerDialog;

        /// <summary>
        /// Cached picker instance, create once to have fast startup.
        /// </summary>
        private TimePickerDialog timePickerDialog;

        /// <summary>
        /// Last clicked item.
        /// </summary>
        private long lastItemNumber;

        /// <summary>
        /// Handler for checklist creation
        /// </summary>
        private ChecklistHandler checklistHandler;

        /// <summary>
        /// Create handler.
        /// </summary>
        /// <param name="savedInstanceState">Instance state</param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (null != savedInstanceState)
            {
                // Restores which item and file an external camera call belonged to, because the
                // activity can be recreated while the camera app is in front.
                lastItemNumber = savedInstanceState.GetLong("lastItemNumber");
                // Guid.Parse throws if "lastGuid" is absent; OnSaveInstanceState always writes it,
                // and an unset lastFile is saved as Guid.Empty.
                lastFile = Guid.Parse(savedInstanceState.GetString("lastGuid"));
            }

            // The theme has to be set before SetContentView for the layout to pick it up.
            SetTheme(PreferenceManager.Instance.CurrentTheme);
            SetContentView(Resource.Layout.Checklist);

            buttonOk = FindViewById<Button>(Resource.Id.Checklist_OK);
            buttonOk.Click += OkClick;
            buttonBack = FindViewById<Button>(Resource.Id.Checklist_Back);
            buttonBack.Click += ButtonBackOnClick;
            mainPanel = FindViewById<ViewGroup>(Resource.Id.Checklist_MainPanel);

            checklistHandler = new ChecklistHandler(this, this);
        }

        /// <summary>
        /// Create dialog for <see cref="DatePickerDialog"/> and <see cref="TimePickerDialog"/>.
        /// </summary>
        /// <param name="id">Identification number.</param>
        /// <returns>Created dialog.</returns>
        protected override Dialog OnCreateDialog(int id)
        {
            // Uses the date and time stored by OnDatePicker or OnTimePicker, which are set before
            // ShowDialog calls into here.
            var dateTime = pickerDateTime;
            switch (id)
            {
                case DateDialogId:
                    // Android months are zero-based, so .NET month 3 (March) is passed as 2.
                    datePickerDialog = new DatePickerDialog(this, OnDateSet,
                        dateTime.Year, dateTime.Month - 1, dateTime.Day);
                    return datePickerDialog;

                case TimeDialogId:
                    // The final true selects the 24-hour clock.
                    timePickerDialog = new TimePickerDialog(this, OnTimeSet,
                        dateTime.Hour, dateTime.Minute, true);
                    return timePickerDialog;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Save instance state.
        /// </summary>
        /// <param name="outState">Bundle to fill.</param>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutLong("lastItemNumber", lastItemNumber);
            outState.PutString("lastGuid", lastFile.ToString());
            // Reads the current entries from the views into storage so a recreated activity does
            // not lose unsaved input.
            checklistHandler.ReadData(false);
        }

        /// <summary>
        /// Handles the back button like a click on the back button of the view.
        /// </summary>
        public override void OnBackPressed()
        {
            // the backbutton has the same as clicking on back
            this.ButtonBackOnClick(null, null);
        }

        /// <summary>
        /// Instructs presenter to take changes.
        /// </summary>
        public event EventHandler<ValueEventArgs<bool>> SaveData;

        /// <summary>
        /// Get / Set the underlying checklists.
        /// </summary>
        public IChecklist ChecklistDefinition 
        {
            get
            {
                return this.checklistHandler.Checklist;
            }

            set
            {
                checklistHandler.Checklist = value;
            }
        }

        /// <summary>
        /// Get / Set stored values for checklist.
        /// </summary>
        public IChecklistStorage Storage
        {
            get { return checklistHandler.Storage; }
            set { checklistHandler.Storage = value; }
        }

        /// <summary>
        /// Get / Set value if user can trigger save on server.
        /// </summary>
        public bool CanSend { get; set; }

        /// <summary>
        /// Creates all the elements for data entry.
        /// </summary>
        public void Show()
        {
            // The structure is rebuilt before data is written into it; SetData needs the element
            // views to exist.
            checklistHandler.RebuildStruct(mainPanel, false);
            checklistHandler.SetData();
        }

        /// <summary>
        /// Processes button click, closes activity.
        /// </summary>
        /// <param name="sender">Object which send it.</param>
        /// <param name="eventArgs">Event arguments.</param>
        private void ButtonBackOnClick(object sender, EventArgs eventArgs)
        {
            // Back keeps the entered data but raises SaveData with false, so it is not sent as
            // complete, and it closes without validation.
            checklistHandler.ReadData(false);
            SaveData?.Invoke(this, new ValueEventArgs<bool>(false));
            this.Finish();
        }

        /// <summary>
        /// Occours when a signature is requested.
        /// </summary>
        public event EventHandler<ValueEventArgs<long>> SignatureRequest;

        /// <summary>
        /// Occours when camera is to be invoked to make a picture.
        /// </summary>
        public event EventHandler<ValueEventArgs<long>> TakePictureRequest;

        /// <summary>
        /// Occurs when the user wants to open the gallery to pick an image.
        /// </summary>
        public event EventHandler<ValueEventArgs<long>> OpenGalleryRequest;

        /// <summary>
        /// Prepares the Intent for the camera.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="itemNumber">The number of the checklist item.</param>
        /// <param name="requestCode">The request code.</param>
        public void StartCameraInteraction(IFile file, long itemNumber, int requestCode)
        {
            // Stored so GetLastCallParams can map the camera result back to the item, even after
            // recreation.
            lastFile = file.Guid;
            lastItemNumber = itemNumber;
            var intent = new Intent(MediaStore.ActionImageCapture);

            Android.Net.Uri outputFileUri = Android.Net.Uri.FromFile(new File(file.FileName));

            intent.PutExtra(MediaStore.ExtraOutput, outputFileUri);
            Log.DebugFormat("StartSystemCamera code:{0}", requestCode);
            StartActivityForResult(intent, requestCode);
        }

        /// <summary>
        /// Returns the last used call parameters.
        /// </summary>
        /// <param name="requestCode">Code of call.</param>
        /// <param name="itemNumber">Last saved item number.</param>
        /// <param name="fileGuid">Last used filename.</param>
        public void GetLastCallParams(int requestCode, out long itemNumber, out Guid? fileGuid)
        {
            // requestCode is ignored; the last stored item and file are returned for any request.
            fileGuid = lastFile;
            itemNumber = lastItemNumber;
        }

        /// <summary>
        /// Updates all visible data to storage handle and buttons for save/back.
        /// </summary>
        public void Update()
        {
            checklistHandler.Update();
        }

        /// <summary>
        /// Run edit dialog to pick a picture for checklist item.
        /// </summary>
        /// <param name="itemNumber">Number of element to fill.</param>
        void IChecklistEventHelper.OpenGalleryAction(long itemNumber)
        {
            OpenGalleryRequest?.Invoke(this, new ValueEventArgs<long>(itemNumber));
        }

        /// <summary>
        /// Run camera dialog to take a picture for checklist item.
        /// </summary>
        /// <param name="itemNumber">Number of element to fill.</param>
        void IChecklistEventHelper.TakePictureAction(long itemNumber)
        {
            TakePictureRequest?.Invoke(this, new ValueEventArgs<long>(itemNumber));
        }

        /// <summary>
        /// Open signature to signe item.
        /// </summary>
        /// <param name="itemNumber">Number of element to fill.</param>
        void IChecklistEventHelper.SignAction(long itemNumber)
        {
            SignatureRequest?.Invoke(this, new ValueEventArgs<long>(itemNumber));
        }
        
        /// <summary>
        /// Start a date picker by button.
        /// </summary>
        /// <param name="dateTime">Started data and time.</param>
        /// <param name="caller">The caller.</param>
        void IChecklistEventHelper.OnDatePicker(DateTime dateTime, CheckListDateTimeView caller)
        {
            pickerDateTime = dateTime;
            pickerCaller = caller;
            // ShowDialog reuses a dialog that already exists and OnCreateDialog runs only once, so
            // the cached dialog is updated to the new value here.
            datePickerDialog?.UpdateDate(dateTime);
            ShowDialog(DateDialogId);
        }

        /// <summary>
        /// Start a time picker by button.
        /// </summary>
        /// <param name="dateTime">Started data and time.</param>
        /// <param name="caller">The caller.</param>
        void IChecklistEventHelper.OnTimePicker(DateTime dateTime, CheckListDateTimeView caller)
        {
            pickerDateTime = dateTime;
            pickerCaller = caller;
            timePickerDialog?.UpdateTime(dateTime.Hour, dateTime.Minute);
            ShowDialog(TimeDialogId);
        }

        /// <summary>
        /// Apply changes for selected time.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TimePickerDialog.TimeSetEventArgs"/> instance containing the event data.</param>
        private void OnTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            if (null != pickerCaller)
            {
                // Only hour and minute are meaningful; the date part 1/1/1 is a placeholder that
                // SetDateTimeByPicker is given together with the time.
                pickerCaller.SetDateTimeByPicker(new DateTime(1, 1, 1, e.HourOfDay, e.Minute, 0));
                // Cleared so a later set event without a new picker request changes nothing.
                pickerCaller = null;
            }
        }

        /// <summary>
        /// Apply changes for selected date.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DatePickerDialog.DateSetEventArgs"/> instance containing the event data.</param>
        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            if (null != pickerCaller)
            {
                pickerCaller.SetDateTimeByPicker(e.Date);
                pickerCaller = null;
            }
        }

        /// <summary>
        /// Processes OK button click, closes activity.
        /// </summary>
        /// <param name="sender">Object which send it.</param>
        /// <param name="e">Event arguments.</param>
        private void OkClick(object sender, EventArgs e)
        {
            checklistHandler.ReadData(true);
            // A null Valid counts as invalid; the activity stays open so the user can correct the
            // entries.
            if (Storage.Valid.GetValueOrDefault() == false)
            {
                return;
            }

            SaveData?.Invoke(this, new ValueEventArgs<bool>(true));
            this.Finish();
        }
    }
}
