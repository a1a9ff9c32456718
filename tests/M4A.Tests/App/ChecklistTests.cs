using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using InTouchServer;
using Newtonsoft.Json;
using Pelbevio.InTouch.Contracts.DataAccess;
using Pelbevio.InTouch.InTouchService.Contracts;
using Pelbevio.InTouch.InTouchService.Contracts.DataModel;
using Pelbevio.InTouch.InTouchService.Contracts.Rest;
using Pelbevio.InTouch.InTouchService.Contracts.Rest.Models;
using Pelbevio.InTouch.Presentation.M4A.Activities;
using Pelbevio.InTouch.Presentation.M4A.Views;
using Xunit;
using Resource = Pelbevio.InTouch.Presentation.Resource;

namespace M4A.Tests.App
{
    using static RunningM4AApp;

    public class ChecklistTests
    {
        /// <summary>The checklist's item view of the designation (mandatory ones end with "*").</summary>
        private static T Item<T>(string designation) where T : ChecklistBaseView
        {
            // Assigned inside the polling lambda, so the view found on the last successful check
            // is the one returned.
            T item = null;
            // The lookup is repeated until it finds a match, because the items may not be laid out
            // yet when this starts. If the main panel is still missing, FindViewById gives null,
            // Descendants yields nothing, and the wait simply polls again. The first view of type
            // T whose Designation matches wins.
            WaitUntil(() => (item = Descendants(AndroidHost.ResumedActivity.FindViewById(Resource.Id.Checklist_MainPanel)).OfType<T>().FirstOrDefault(v => v.Designation == designation)) != null, $"no item \"{designation}\"");
            return item;
        }

        /// <summary>
        /// Walks the tree depth-first with the parent first: a group with children A and B yields
        /// the group, then A and its subtree, then B. A null view yields an empty sequence, so
        /// callers can search before the panel exists.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<View> Descendants(View view) =>
            view == null ? Enumerable.Empty<View>() : new[] { view }.Concat(view is ViewGroup group ? Enumerable.Range(0, group.ChildCount).SelectMany(i => Descendants(group.GetChildAt(i))) : Enumerable.Empty<View>());

        private static void TapIn(View view, int id)
        {
            // The id is searched only inside this item's subtree, so two items with the same
            // control ids (for example two string items) can't be confused.
            var child = AndroidHost.Invoke(() => view.FindViewById(id));
            AndroidHost.Invoke(() => child.PerformClick());
        }

        /// <summary>The picker the resumed activity shows now.</summary>
        private static T Picker<T>() where T : Java.Lang.Object
        {
            T picker = null;
            // LastOrDefault takes the most recently shown popup of this type, so an earlier picker
            // still in the list is not returned.
            WaitUntil(() => (picker = AndroidHost.ResumedActivity.Popups.OfType<T>().LastOrDefault()) != null, $"no {typeof(T).Name} was shown");
            return picker;
        }

        [Fact]
        public void A_general_checklist_with_each_item_type_is_refused_once_without_its_mandatory_item_and_then_sent()
        {
            // Port 0 lets the system pick a free port, so tests don't collide on a fixed one.
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            // The app's photo request must resolve to an installed activity, so a camera package
            // is registered for the image-capture action with the default category.
            var capture = new IntentFilter(Android.Provider.MediaStore.ActionImageCapture);
            capture.AddCategory(Intent.CategoryDefault);
            AndroidHost.InstallApp("com.android.camera", "Camera", capture);
            LogOnTests.LogOn();

            Tap(Resource.Id.GridMenu_Checklist);
            WaitFor<GeneralChecklistActivity>();
            var list = View<ListView>(Android.Resource.Id.List);
            // The seed's general checklists are listed asynchronously; positions are only
            // meaningful once both rows are there.
            WaitUntil(() => list.Count == 2, "the general checklists were not listed");
            // Each row is rendered through the adapter and its text compared, because the list
            // position of "Departure check" isn't fixed. Single throws if no row, or more than
            // one, has that title.
            var position = AndroidHost.Invoke(() => Enumerable.Range(0, list.Count).Single(i => list.Adapter.GetView(i, null, list).FindViewById<TextView>(Android.Resource.Id.Text1).Text == "Departure check"));
            AndroidHost.Invoke(() => list.PerformItemClick(position));
            WaitFor<ChecklistActivity>();

            var lights = Item<CheckListBooleanView>("Lights working");
            AndroidHost.Invoke(() => lights.FindViewById<CheckBox>(Resource.Id.CheckListBooleanView_Value).Toggle());
            var remarks = Item<CheckListStringView>("Remarks");
            AndroidHost.Invoke(() => remarks.FindViewById<EditText>(Resource.Id.CheckListStringView_Value).Text = "Mirror loose");
            var departure = Item<CheckListDateTimeView>("Departure");
            TapIn(departure, Resource.Id.CheckListDateTimeView_PickDate);
            var date = Picker<DatePickerDialog>();
            AndroidHost.Invoke(() => date.Set(2026, 4, 12));
            TapIn(departure, Resource.Id.CheckListDateTimeView_PickTime);
            var time = Picker<TimePickerDialog>();
            AndroidHost.Invoke(() => time.Set(6, 45));
            var tyres = Item<CheckListComboView>("Tyres");
            // Index 1 is the option that must appear as "Tyres:Worn" in the sent message.
            AndroidHost.Invoke(() => tyres.FindViewById<Spinner>(Resource.Id.CheckListComboView_Value).SetSelection(1));

            // The photo: the system camera writes it where the app asks.
            TapIn(Item<CheckListImageView>("Photo of the vehicle"), Resource.Id.CheckListImageView_TakePicture);
            ExternalActivity camera = null;
            WaitUntil(() => (camera = AndroidHost.ExternalActivities.FirstOrDefault(a => a.PackageName == "com.android.camera")) != null, "the camera was not started");
            // The app passes the file it wants in the capture intent's output extra. The bytes are
            // written to that path before Finish, so the app finds a file when it gets the OK
            // result.
            File.WriteAllBytes(((Android.Net.Uri)camera.Intent.Extras.GetParcelable(Android.Provider.MediaStore.ExtraOutput)).Path, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 });
            camera.Finish(Result.Ok);
            // The item is looked up anew after the camera returned, and the wait then needs
            // exactly one image in its list.
            var photo = Item<CheckListImageView>("Photo of the vehicle");
            WaitUntil(() => photo.FindViewById<ViewGroup>(Resource.Id.CheckListImageView_ImageList).ChildCount == 1, "the photo was not listed");

            // The signature: a stroke drawn on the signature screen, saved.
            TapIn(Item<CheckListSignatureView>("Signature of the driver*"), Resource.Id.CheckListSignatureView_Signature);
            WaitFor<SignatureActivity>();
            var pad = View<SignatureView>(Resource.Id.Signature_SignatureView);
            // The strokes are sent only once the pad has a bitmap; touches before that could leave
            // nothing drawn and HasChanges false.
            WaitUntil(() => pad.GetBitmap() != null, "the signature pad was not prepared");
            AndroidHost.Invoke(() =>
            {
                pad.OnTouchEvent(new MotionEvent(MotionEventActions.Down, 200, 900));
                pad.OnTouchEvent(new MotionEvent(MotionEventActions.Move, 400, 1000));
                pad.OnTouchEvent(new MotionEvent(MotionEventActions.Up, 600, 950));
            });
            // The Down, Move and Up events form one stroke, which must count as a change for Save
            // to store a signature.
            Assert.True(pad.HasChanges);
            Tap(Resource.Id.Signature_Save);
            WaitFor<ChecklistActivity>();
            // The app writes the signature in the background; a driver takes longer than that to go on to OK.
            var files = M4AStart.M4AStart.GetAppService<IDatabase>().FileSet;
            WaitUntil(() => files.Values.Any(f => f.FileName.Contains("Signature of the driver") && f.Length > 0), "the signature was not stored");

            // The mandatory mileage is empty: OK is refused once, the item marked.
            Tap(Resource.Id.Checklist_OK);
            // The designation keeps the trailing "*" that marks a mandatory item, while the sent
            // text below has "Mileage (km):" without it.
            var mileage = Item<CheckListStringView>("Mileage (km)*");
            // The refusal is seen only as the designation turning red, and the activity staying
            // resumed shows that OK did not close the checklist.
            WaitUntil(() => mileage.FindViewById<TextView>(Resource.Id.CheckListStringView_Designation).TextColor == Android.Graphics.Color.Red, "the empty mandatory item was not marked");
            Assert.IsType<ChecklistActivity>(AndroidHost.ResumedActivity);
            AndroidHost.Invoke(() => mileage.FindViewById<EditText>(Resource.Id.CheckListStringView_Value).Text = "123456");
            Tap(Resource.Id.Checklist_OK);
            WaitFor<GeneralChecklistActivity>();

            MessagesTests.Refresh();
            // The message is told apart by the mileage typed on the second try, so a message from
            // the refused first OK could not match.
            var message = Received<MessageDto>(server, Routes.SendMessage, m => m.Text.Contains("Mileage (km):123456"));
            Assert.Contains("Lights working:Yes", message.Text);
            Assert.Contains("Remarks:Mirror loose", message.Text);
            Assert.Contains("Tyres:Worn", message.Text);
            // The pattern fixes the year and the picked time but lets any non-space text before
            // the year, so the test does not depend on the app's date format.
            Assert.Matches(@"Departure:\S*2026 06:45", message.Text);
            Received<FileDto>(server, Routes.AddFile, f => f.MessageGuid == message.Guid && f.Filename.Contains("Photo of the vehicle") && f.Length > 0);
            // Both files must carry the message's Guid, which ties the photo and the signature to
            // this checklist's message.
            var signature = Received<FileDto>(server, Routes.AddFile, f => f.MessageGuid == message.Guid && f.Filename.Contains("Signature of the driver") && f.Length > 0);
            // A second refresh is needed before the upload-finished call for the signature can be
            // expected.
            MessagesTests.Refresh();
            Received<UploadFileFinishedDto>(server, Routes.UploadFileFinished, u => u.Guid == signature.Guid);
        }
        [Fact]
        public void The_tours_checklist_is_filled_when_the_tour_starts_and_goes_to_the_server_with_the_start()
        {
            using var server = InTouchServerHost.Start("http://127.0.0.1:0");
            using var app = new RunningM4AApp(LogOnTests.SoapUrl(server));
            LogOnTests.LogOn();
            ToursTests.OpenTour(0);
            Tap(Resource.Id.StationList_StartTourButton);
            WaitFor<ChecklistActivity>();
            var tyres = Item<CheckListBooleanView>("Tyres and lights checked*");
            AndroidHost.Invoke(() => tyres.FindViewById<CheckBox>(Resource.Id.CheckListBooleanView_Value).Toggle());
            var mileage = Item<CheckListStringView>("Mileage (km)*");
            AndroidHost.Invoke(() => mileage.FindViewById<EditText>(Resource.Id.CheckListStringView_Value).Text = "120000");
            Tap(Resource.Id.Checklist_OK);
            WaitFor<StationsActivity>();

            // The tour's status on the server is awaited first, so the status call searched for
            // next has already arrived.
            ToursTests.WaitForServer(server, s => ToursTests.ServerTour(server, 501).Status == TourStatus.Started, "the start did not reach the server");
            var start = Received<TourStatusDto>(server, Routes.SendTourStatus, t => t.TourId == 501 && t.Status == TourStatus.Started);
            // The checklist travels as JSON in the tour status's CustomData, not as a message.
            var result = JsonConvert.DeserializeObject<ChecklistResult>(start.CustomData);
            Assert.Equal(10, result.Number);
            // Item 102 holds the mileage, since it carries the "120000" typed into "Mileage
            // (km)*".
            Assert.Contains(result.Items, i => i.Number == 102 && i.Value == "120000");
        }
    }
}
