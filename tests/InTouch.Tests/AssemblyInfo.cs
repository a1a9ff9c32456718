using Xunit;

// Xamarin.Forms and the app keep process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
