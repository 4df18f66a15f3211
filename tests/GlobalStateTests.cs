/*
 * Checks through a host session how global state changes and notifications reach their
 * subscribers: each test feeds text commands to a HostRun and asserts on the lines those commands
 * printed. The tests cover the order of the changing, change and changed notices and the stored
 * value. They also cover a subscriber veto that keeps the old value, states that are answered OK
 * without being forwarded, reads served by the sequence controller, and the parameters a
 * notification carries.
 */
using Xunit;

namespace Tests
{
    public class GlobalStateTests
    {
        [Fact]
        public void StateChangeReachesSubscribersInOrderAndIsStored()
        {
            using (var run = new HostRun())
            {
                // Run returns only the text these two commands printed, so the exact Equal does
                // not depend on what session start-up wrote; carriage returns are stripped so the
                // check holds with either line ending.
                string output = run.Run("state Busy 1", "getstate Busy");
                Assert.Equal(
                    "StateChanging Busy 0 -> 1\nStateChange Busy 0 -> 1\nStateChanged Busy 0 -> 1\nSetGlobalState Busy = 1: OK\nGetGlobalState Busy: 1\n",
                    output.Replace("\r", string.Empty));
            }
        }

        [Fact]
        public void VetoOfASubscriberRefusesTheChange()
        {
            using (var run = new HostRun())
            {
                // Clearing is first set to 1 so that the vetoed change 1 -> 0 has a stored value
                // to keep, which the final getstate then reads back.
                string output = run.Run("state Clearing 1", "veto on", "state Clearing 0", "getstate Clearing");
                Assert.Contains("SetGlobalState Clearing = 0: TransitionError", output);
                Assert.DoesNotContain("StateChanged Clearing 1 -> 0", output);
                Assert.Contains("GetGlobalState Clearing: 1", output);
            }
        }

        [Fact]
        public void OnlineAndMeasuringStatesAreNotForwardedButAnsweredOk()
        {
            using (var run = new HostRun())
            {
                string output = run.Run("state Online 1", "state MeasuringEx 1");
                Assert.Contains("SetGlobalState Online = 1: OK", output);
                Assert.Contains("SetGlobalState MeasuringEx = 1: OK", output);
                Assert.DoesNotContain("StateChang", output);
            }
        }

        [Fact]
        public void StatesAreReadFromTheSequenceControllerExceptClearingAndBusy()
        {
            using (var run = new HostRun())
            {
                string output = run.Run("getstate Online", "online on", "measuring on", "getstate OnlineEx", "getstate Measuring", "getstate Simulation");
                Assert.Contains("GetGlobalState Online: 0", output);
                Assert.Contains("GetGlobalState OnlineEx: 1", output);
                Assert.Contains("GetGlobalState Measuring: 2", output);
                Assert.Contains("GetGlobalState Simulation: -1", output);
            }
        }

        [Fact]
        public void NotificationReachesSubscribersWithItsParameters()
        {
            using (var run = new HostRun())
            {
                // A first argument that is a number instead of a name is expected to pass through
                // as the notification id.
                string output = run.Run("notify GlobalAction a b c", "notify 7");
                Assert.Contains("GlobalNotification 100 a,b,c", output);
                Assert.Contains("SendGlobalNotification GlobalAction: True", output);
                // With no parameters given, the three parameter fields print empty, hence the two
                // bare commas after the id.
                Assert.Contains("GlobalNotification 7 ,,", output);
            }
        }
    }
}
