/*
 * Exercises VmBase through a small subclass that counts initializations and exposes the protected
 * message box and navigation calls. Its navigator records SwitchPage calls instead of showing
 * views. The tests check what NavTo hands the navigator and that InitializeViewModel(true) runs
 * the override once. They also check that an Ok message box waits for the handler before running
 * its OkAction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Norrelix.Mvvm.ViewModel;
using Xunit;

namespace TourManager.Tests.Norrelix
{
    public class VmBaseTests
    {
        private class PageViewModel : VmBase
        {
            /// <summary>
            /// Incremented by the override, so a test can count how often VmBase calls it.
            /// </summary>
            public int Initializations;

            public PageViewModel(object args) : base("Page", args)
            {
            }

            public override Task InitializeViewModel()
            {
                Initializations++;
                return Task.CompletedTask;
            }

            public Task ShowError(Func<Task> okAction)
            {
                return OnMessageBoxAsync(new MessageBoxEventArgs { Message = "failed", MessageBoxType = MessageBoxTypes.Ok, OkAction = okAction });
            }

            public Task OpenPage(string key, object args)
            {
                return NavTo(key, args);
            }
        }

        private class RecordingNavigator : Navigator
        {
            /// <summary>
            /// One entry per SwitchPage call: the view model, the registered view type and the
            /// navigation arguments.
            /// </summary>
            public readonly List<Tuple<VmBase, Type, NavigateEventArgs>> Switched = new List<Tuple<VmBase, Type, NavigateEventArgs>>();

            public override Task SwitchPage(VmBase vm, Type viewType, NavigateEventArgs args, bool isNewViewModel = false)
            {
                Switched.Add(Tuple.Create(vm, viewType, args));
                return Task.CompletedTask;
            }

            public override Task NavigateToUrl(NavigateEventArgs navArgs) => Task.CompletedTask;

            public override Task NavigateBack(NavigateEventArgs navArgs = null) => Task.CompletedTask;
        }

        [Fact]
        public async Task NavToCreatesTheRegisteredViewModelWithItsArgsAndOpensLaterPagesAsDialogs()
        {
            var navigator = new RecordingNavigator();
            // The view types here are plain types; SwitchPage is overridden, so no view is ever
            // created from them.
            navigator.RegisterPage("Main", typeof(PageViewModel), typeof(string));
            navigator.RegisterPage("MediaPicker", typeof(PageViewModel), typeof(int));
            var main = new PageViewModel(null);
            main.SetNavigator(navigator);
            var args = new object();

            // Both keys map to PageViewModel, so only the recorded view type (string or int) and
            // Args tell the two pages apart.
            await main.OpenPage("Main", null);
            await main.OpenPage("MediaPicker", args);

            var picker = navigator.Switched[1];
            Assert.Same(args, picker.Item1.Args);
            Assert.IsType<PageViewModel>(picker.Item1);
            Assert.Equal(typeof(int), picker.Item2);
            Assert.False(navigator.Switched[0].Item3.IsModal);
            Assert.True(picker.Item3.IsModal);
        }

        [Fact]
        public async Task InitializeViewModelOnlyOnceDoesNotRunTheInitializationAgain()
        {
            var viewModel = new PageViewModel(null);

            await viewModel.InitializeViewModel(true);
            await viewModel.InitializeViewModel(true);

            Assert.Equal(1, viewModel.Initializations);
        }

        [Fact]
        public async Task OkMessageBoxRunsOkActionAfterTheViewClosedTheBox()
        {
            var viewModel = new PageViewModel(null);
            var steps = new List<string>();
            // Task.Yield makes the handler finish only after it has first returned control. The
            // recorded order therefore shows that the ok action waits for the handler's task, not
            // just its start.
            viewModel.AsyncMessageBoxEventHandler += async (sender, e) =>
            {
                await Task.Yield();
                steps.Add("box closed");
            };

            await viewModel.ShowError(() =>
            {
                steps.Add("ok action");
                return Task.CompletedTask;
            });

            Assert.Equal(new[] { "box closed", "ok action" }, steps);
        }
    }
}
