/*
 * Tests pin down how the CommandViewModel commands behave: how Execute converts its parameter
 * before calling the action, when AutoInvalidateCanExecute raises CanExecuteChanged, and how
 * CanExecute follows its predicate.
 */
using System;
using SurfaceARDrone.SurfaceClient.Core;
using Xunit;

namespace SurfaceARDrone.Tests
{
    public class CommandViewModelTests
    {
        [Fact]
        public void ExecuteHandsTheAdaptedParameterToTheAction()
        {
            int l_iReceived = 0;
            var l_oCommand = new CommandViewModel<int> { ExecuteAction = p => l_iReceived = p };

            l_oCommand.Execute(7);
            Assert.Equal(7, l_iReceived);

            // With no adapt function set, the string "5" is expected to become the int 5, and
            // "five" to fail to parse with a FormatException.
            l_oCommand.Execute("5");
            Assert.Equal(5, l_iReceived);

            Assert.Throws<FormatException>(() => l_oCommand.Execute("five"));

            // A set adapt function takes the place of that conversion, so "five" reaches the
            // action as its length, 4.
            l_oCommand.AdaptParameterFunction = p => ((string)p).Length;
            l_oCommand.Execute("five");
            Assert.Equal(4, l_iReceived);
        }

        [Fact]
        public void AutoInvalidateRaisesCanExecuteChangedOnlyAfterAnAction()
        {
            int l_iRaised = 0;
            var l_oCommand = new CommandViewModel { AutoInvalidateCanExecute = true };
            l_oCommand.CanExecuteChanged += (s, e) => l_iRaised++;

            // The event is expected only when an action actually runs, so executing with no
            // ExecuteAction raises nothing.
            l_oCommand.Execute(null);
            Assert.Equal(0, l_iRaised);

            l_oCommand.ExecuteAction = p => { };
            l_oCommand.Execute(null);
            Assert.Equal(1, l_iRaised);
        }

        [Fact]
        public void CanExecuteFollowsThePredicate()
        {
            var l_oCommand = new CommandViewModel();
            // With no predicate set, CanExecute is expected to be true for any parameter.
            Assert.True(l_oCommand.CanExecute(null));

            l_oCommand.CanExecuteFunction = p => "go".Equals(p);
            Assert.True(l_oCommand.CanExecute("go"));
            Assert.False(l_oCommand.CanExecute("stop"));

            // The flag only concerns a null parameter. That case queues a re-query on the
            // dispatcher, which Mono's WindowsBase does not implement, so it is not run here.
            l_oCommand.InvalidateCanExecuteOnNullParameter = true;
            Assert.True(l_oCommand.CanExecute("go"));
        }
    }
}
