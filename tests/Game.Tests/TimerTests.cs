/*
 * Checks TimerManager directly by calling Update with fixed deltas, without engine frames, and
 * checks the global one through Engine.Step. Regist takes a callback, an interval and a repeat
 * count, where -1 repeats forever and an omitted count fires once. A timer that runs out of
 * repeats leaves the manager, which count shows.
 */
using System;
using System.Collections.Generic;
using ELROREL.Core;
using ELROREL.Core.Manager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TimerTests
    {
        [Fact]
        public void RepeatOneShotAndForeverTimersFireTheirCountThenLeave()
        {
            TimerManager manager = new TimerManager();
            int three = 0, once = 0, forever = 0;
            manager.Regist(t => three++, 1f, 3);
            manager.Regist(t => once++, 0.5f);
            manager.Regist(t => forever++, 1f, -1);

            // Six one-second updates: the three-count timer fires 3 times, the 0.5 s one-shot
            // fires once, and the endless timer fires 6 times and is the only one left.
            for (int i = 0; i < 6; i++)
                manager.Update(1f);

            Assert.Equal(3, three);
            Assert.Equal(1, once);
            Assert.Equal(6, forever);
            Assert.Equal(1, manager.count);
        }

        [Fact]
        public void PausedManagerDoesNotAccumulateTime()
        {
            TimerManager manager = new TimerManager();
            int calls = 0;
            manager.Regist(t => calls++, 1f, -1);

            manager.Pause();
            // Time given while paused is dropped, not stored. After Play, the timer fires only
            // when the half-second steps add up to 1 s.
            manager.Update(5f);
            Assert.Equal(0, calls);

            manager.Play();
            manager.Update(0.5f);
            Assert.Equal(0, calls);
            manager.Update(0.5f);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void CallbackMayRemoveTimersWhileTicking()
        {
            TimerManager manager = new TimerManager();
            int other = 0, self = 0;
            Action<Timer> otherCallback = t => other++;
            Action<Timer> selfCallback = null;
            // The callback removes itself while the manager is ticking. The other timer still
            // fires on both updates.
            selfCallback = t => { self++; manager.Remove(selfCallback); };
            manager.Regist(otherCallback, 1f, -1);
            manager.Regist(selfCallback, 1f, -1);

            manager.Update(1f);
            manager.Update(1f);

            Assert.Equal(1, self);
            Assert.Equal(2, other);
            Assert.Equal(1, manager.count);
        }

        [Fact]
        public void GlobalTimeManagerRunsOnUnscaledTime()
        {
            TestSetup.Fresh();
            int calls = 0;
            gbb.GetTimeManager.timerManager.Regist(t => calls++, 0.1f, -1);
            Time.timeScale = 0f;
            try
            {
                // With timeScale 0, ten steps of 0.05 s give 0.5 s of unscaled time, enough for
                // about five firings at 0.1 s. The test accepts four or more.
                for (int i = 0; i < 10; i++)
                    Engine.Step(0.05f);
            }
            finally
            {
                // The finally block restores timeScale, since tests run one after another in the
                // same engine.
                Time.timeScale = 1f;
            }
            Assert.True(calls >= 4, "timer fired " + calls + " times while the game was paused");
        }
    }
}
