/*
 * Checks two time sources: a timer that starts out playing, holds a set time while paused and
 * advances from it once resumed, and an audio device whose time follows a loaded stream through
 * seeking, playing and pausing. Each step sleeps 50 ms and then checks the time against a range
 * rather than an exact value.
 */
using System.IO;
using System.Threading;
using Xunit;

namespace Jolt.Tests
{
    public class ClockTests
    {
        [Fact]
        public void NaiveTimerIsSetPausedAndResumed()
        {
            var timer = new NaiveTimerDevice();
            Assert.True(timer.IsPlaying);

            timer.Pause();
            timer.Time = 10;
            Thread.Sleep(50);
            Assert.Equal(10, timer.Time);
            Assert.False(timer.IsPlaying);

            timer.Resume();
            Thread.Sleep(50);
            // A 50 ms sleep should give about 10.05; the lower bound leaves a little slack, and
            // the upper bound allows for a late wake-up.
            Assert.InRange(timer.Time, 10.04, 11);
        }

        [Fact]
        public void BassTimeFollowsTheStreamsClock()
        {
            using (var audio = new BassAudioDevice())
            {
                audio.Init();
                audio.Load(new MemoryStream(new byte[1024]));
                audio.PlayPosition = 20;
                Thread.Sleep(50);
                // Playback has not started yet, so the time stays at 20 to three decimal places.
                Assert.Equal(20, audio.Time, 3);
                Assert.False(audio.IsPlaying);

                audio.StartPlaying();
                Thread.Sleep(50);
                Assert.True(audio.IsPlaying);
                Assert.InRange(audio.Time, 20.04, 21);

                audio.Pause();
                var paused = audio.Time;
                Thread.Sleep(50);
                Assert.Equal(paused, audio.Time);

                audio.Time = 5;
                audio.Resume();
                // There is no sleep after Resume, so the time should be just past the seek to 5.
                Assert.InRange(audio.Time, 5, 5.5);
            }
        }
    }
}
