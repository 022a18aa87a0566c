/*
 * Checks Easing's linear tween on a plain GameObject moving to x = 6 over 1 second. The tween is
 * about halfway after 31 frames and exactly at 6 later. Its callback gets the tween's id and an
 * aborted flag, which is false on completion and true after StopTween.
 */
using UnityEngine;
using Xunit;

namespace NowhereProphet.Tests
{
    public class EasingTests : EngineTestBase
    {
        [Fact]
        public void LinearTweenMovesTheObjectOverFramesAndReportsTheEnd()
        {
            var mover = new GameObject("mover");
            string finished = null;
            bool? aborted = null;
            Easing.Get().StartLinear(mover, new Vector3(6f, 0f, 0f), 1f, "move", (id, wasAborted) => { finished = id; aborted = wasAborted; });

            EngineHost.RunFrames(31);
            // About x = 3 after 31 frames, half of the 6-unit move, which fits frames of about
            // 1/60 s.
            Assert.InRange(mover.transform.position.x, 2.8f, 3.2f);
            Assert.Null(finished);

            EngineHost.RunFrames(40);
            Assert.Equal(6f, mover.transform.position.x);
            Assert.Equal("move", finished);
            Assert.False(aborted);
        }

        [Fact]
        public void StoppedTweenEndsAsAborted()
        {
            var mover = new GameObject("mover");
            bool? aborted = null;
            Easing easing = Easing.Get();
            easing.StartLinear(mover, new Vector3(6f, 0f, 0f), 1f, "move", (id, wasAborted) => aborted = wasAborted);
            EngineHost.RunFrames(10);
            easing.StopTween("move");
            EngineHost.RunFrames(5);

            Assert.True(aborted);
            // Stopped after 10 frames, the object has moved but not reached halfway.
            Assert.InRange(mover.transform.position.x, 0.1f, 3f);
        }
    }
}
