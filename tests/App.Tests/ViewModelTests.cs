/*
 * Checks the quality menu built by AppSettings and the list commands of the shared MainViewModel,
 * which the second test clears first because earlier tests may have left rows in it.
 */
using System.Linq;
using App;
using YouViewer;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection one after another, so no parallel test changes the shared
    /// view model mid-test.
    /// </summary>
    [Collection("site")]
    public class ViewModelTests
    {
        [Fact]
        public void QualityListHasTwentyFiveOptionsInGroupOrder()
        {
            var options = AppSettings.BuildMenuItems();

            Assert.Equal(Enumerable.Range(1, 25), options.Select(x => x.Order));
            // GroupBy keeps first-appearance order, so group sizes 4+5+5+3+4+4 add up to the 25
            // ordered items.
            Assert.Equal(new[] { 4, 5, 5, 3, 4, 4 }, options.GroupBy(x => x.Group).Select(g => g.Count()));
        }

        [Fact]
        public void ClearAllKeepsHeldRowAndDeleteRemovesOne()
        {
            var viewModel = MainViewModel.GetInstance();
            viewModel.VideoList.Clear();
            var held = new VideoInfoViewModel("held", "aaaaaaaaaaa", "f", "q", "g", "out");
            var queued = new VideoInfoViewModel("queued", "bbbbbbbbbbb", "f", "q", "g", "out");
            var failed = new VideoInfoViewModel("failed", "ccccccccccc", "f", "q", "g", "out");
            held.Status = StringResources.Get(3504);
            failed.Status = StringResources.Get(39870);
            viewModel.VideoList.Add(held);
            viewModel.VideoList.Add(queued);
            viewModel.VideoList.Add(failed);

            // Only the row given status 3504 is expected to remain.
            viewModel.ClearAllCommand.Execute(null);
            Assert.Equal(new[] { held }, viewModel.VideoList);

            viewModel.DeleteCommand.Execute(held);
            Assert.Empty(viewModel.VideoList);
        }
    }
}
