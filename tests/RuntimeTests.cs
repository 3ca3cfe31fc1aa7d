/*
 * Starts a runtime from the shipped configuration in a fresh working directory and checks its
 * axes, channels and idle state. It then sets a parameter, exits, and starts a second runtime in
 * the same directory to read the value back.
 */
using System.IO;
using System.Linq;
using Bravevia.MotionControl.Core;
using Xunit;

namespace Tests
{
    public class RuntimeTests
    {
        [Fact]
        public void StartsFromShippedConfigurationAndKeepsParameters()
        {
            string directory = RuntimeFixture.NewDirectory();
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                Assert.Equal(new[] { "X", "Y", "Z" }, rt.Kernel.Axes.Select(d => d.Description));
                Assert.Equal(new[] { "Channel0", "Channel1" }, rt.Kernel.Channels.Select(d => d.Name));
                Assert.Equal(2, rt.Channel0.Axes.Length);
                Assert.All(rt.Kernel.Channels, c => Assert.Equal(ChannelState.Idle, c.ChannelState));
                Assert.False(rt.Runtime.Machine.IsBusy);
                rt.Runtime.DataManager.SetParameterValue("Channel0_MaxUserFrp100", 150);
                rt.Exit();
            }
            // Exit saves before this check. The second fixture gets the same directory, so the 150
            // it reads comes from what the first run saved there.
            Assert.True(File.Exists(Path.Combine(directory, "User", "parameter.bin")));
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                Assert.Equal(150, rt.Channel0.MaxUserFrp100);
            }
        }
    }
}
