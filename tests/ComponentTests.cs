/*
 * Exercises gameplay components one at a time inside the engine host. Each test builds a throwaway
 * scene through Open, drives it with the host's frame and second steppers, and checks positions,
 * clocks and pool state against numbers worked out by hand. Open resets the host before
 * registering scenes, so every test starts from an empty world. Static state such as the global
 * character-time list still survives between tests, and the test that uses it clears it. Then lets
 * a coroutine started on a component raise a flag when a nested wait finishes, so a test can check
 * completion between steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Host;
using SYVILIO.Exploration.Dialogue;
using SYVILIO.Map;
using Talrovik;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using Xunit;
using Object = UnityEngine.Object;
using Pair = ParticleSystemScaler.ParticleSystemAndScaler;
using Scalers = ParticleSystemScaler.Scalers;

namespace Tests
{
    public class ComponentTests
    {
        /// <summary>
        /// One frame at sixty frames a second; the shake test lowers its offset bound by this much
        /// each frame, reaching zero after sixty frames.
        /// </summary>
        const float Frame = 1f / 60f;

        /// <summary>
        /// Plays a test scene made by build; with content, a second build scene (index 1) is loaded additively too.
        /// </summary>
        static void Open(Action build, Action content = null)
        {
            EngineHost.Reset();
            EngineHost.RegisterScene("Assets/Scenes/ComponentTest.unity", build);
            if (content != null)
            {
                EngineHost.RegisterScene("Assets/Scenes/ComponentContent.unity", content);
            }

            EngineHost.Play("ComponentTest");
            if (content != null)
            {
                // Build index 1 is loaded additively and given one frame, so objects made by
                // content, such as the pool test's anchor, exist before the test body runs.
                SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
                EngineHost.RunFrame();
            }
        }

        /// <summary>
        /// Yielding wait from inside this enumerator runs it as a nested coroutine; done is called
        /// only once wait has run out, so a flag set there marks the end of the wait.
        /// </summary>
        static IEnumerator Then(IEnumerator wait, Action done)
        {
            yield return wait;
            done();
        }

        [Fact]
        public void CharacterTimeRunsAtLocalTimesGlobalWaitsInItsOwnTimeAndPausesOnACurve()
        {
            CharacterTime unit = null;
            Open(() => unit = new GameObject("Unit").AddComponent<CharacterTime>());
            // The global list is static, shared by every CharacterTime and every test, so it is
            // cleared before use and again in the finally block.
            ModifierList global = CharacterTime.globalCharacterTimeMultiplier;
            global.Clear();
            try
            {
                // Local 0.5 times global 0.2 makes this unit's time run at 0.1 of real time. The
                // 0.05 s local wait therefore needs 0.5 s of real time, while the global wait,
                // running at 0.2, needs only 0.25 s.
                unit.characterTimeMultiplier.MultiplyMultiplier(0.5f);
                global.MultiplyMultiplier(0.2f);
                float before = unit.time;
                bool localDone = false, globalDone = false;
                unit.StartCoroutine(Then(unit.WaitForSecondsCoroutine(0.05f), () => localDone = true));
                unit.StartCoroutine(Then(CharacterTime.WaitForSecondsGlobalCoroutine(0.05f), () => globalDone = true));
                // A zero-length wait ends on its first MoveNext without yielding anything.
                Assert.False(unit.WaitForSecondsCoroutine(0f).MoveNext());

                // At 0.4 s only the global wait (0.25 s) has ended; by 0.6 s the local one (0.5 s)
                // has too.
                EngineHost.RunSeconds(0.4f);
                Assert.True(globalDone);
                Assert.False(localDone);
                EngineHost.RunSeconds(0.2f);
                Assert.True(localDone);
                // 0.6 s of real time at a rate of 0.1 gives 0.06 of character time, checked to
                // three decimals.
                Assert.Equal(0.06f, unit.time - before, 3);

                ((IResettable)unit).OnReset();
                Assert.Equal(0f, unit.time);
                Assert.Equal(0.2f, unit.multiplier, 3);

                // A pause follows its curve in real time and leaves no factor behind.
                global.Clear();
                // Halfway through this one-second pause the local multiplier reads about 0.5 to
                // one decimal, and the pause's factor is the only entry in the local list until
                // the pause ends.
                unit.Pause(1f);
                EngineHost.RunSeconds(0.5f);
                Assert.Equal(0.5f, unit.localMultiplier, 1);
                Assert.Single(unit.characterTimeMultiplier.multipliers);
                EngineHost.RunSeconds(0.55f);
                Assert.Empty(unit.characterTimeMultiplier.multipliers);

                // A zero-length pause runs first. A flat 0.25 curve with the last argument true
                // then shows up in multiplier while localMultiplier stays 1, and multiplier is
                // back to 1 once the second has passed.
                unit.Pause(0f);
                unit.StartCoroutine(unit.PauseCoroutine(1f, AnimationCurve.Linear(0f, 0.25f, 1f, 0.25f), true));
                EngineHost.RunFrame();
                Assert.Equal(1f, unit.localMultiplier);
                Assert.Equal(0.25f, unit.multiplier, 3);
                EngineHost.RunSeconds(1.05f);
                Assert.Equal(1f, unit.multiplier);
            }
            finally
            {
                global.Clear();
            }
        }

        [Fact]
        public void ObjectShakeShakesWithinTraumaDecaysAndRestsOnItsPose()
        {
            Transform body = null;
            RectTransform panel = null;
            ObjectShake shake = null, uiShake = null;
            Open(() =>
            {
                // The parent is turned 90° about y, so world and local axes differ and the offsets
                // below are checked in the body's local space.
                var tilted = new GameObject("Tilted").transform;
                tilted.rotation = Quaternion.Euler(0f, 90f, 0f);
                body = new GameObject("Body").transform;
                body.SetParent(tilted, false);
                body.localPosition = new Vector3(1f, 2f, 3f);
                shake = Build.Add<ObjectShake>(new GameObject("Shaker"), ("objectToShake", body));
                panel = (RectTransform)Build.Ui("Panel").transform;
                panel.anchoredPosition = new Vector2(5f, 5f);
                uiShake = Build.Add<ObjectShake>(panel.gameObject, ("objectToShake", panel), ("useUnscaledTime", true));
            });

            // Whatever trauma these two calls leave, the shake must stay within a bound that
            // starts at 1 and drops by Frame each frame.
            shake.SetTrauma(2f);
            shake.SetTrauma(0.3f);
            float moved = 0f;
            for (int i = 0; i < 57; i++)
            {
                EngineHost.RunFrame();
                Vector3 offset = body.localPosition - new Vector3(1f, 2f, 3f);
                Assert.InRange(Mathf.Abs(offset.x), 0f, 1f - i * Frame);
                // The shake never moves the body along local z and leaves its forward axis in
                // place, so any turn is about that axis only.
                Assert.Equal(0f, offset.z);
                Assert.True((body.localRotation * Vector3.forward - Vector3.forward).magnitude < 1e-4f);
                // Only frames after the thirtieth count, showing the shake is still moving past
                // the midpoint of its decay.
                moved = i > 30 ? Mathf.Max(moved, offset.magnitude) : 0f;
            }
            Assert.True(moved > 0.001f);
            // Five more frames make 62 in all, past the 60 the bound allows, so the body sits
            // exactly on its starting pose.
            EngineHost.RunFrames(5);
            Assert.Equal(new Vector3(1f, 2f, 3f), body.localPosition);
            Assert.Equal(Quaternion.identity, body.localRotation);
            // Moved by hand while at rest, the body is put back on (1, 2, 3) after one frame, so
            // the pose is stored and reapplied rather than read back from the transform.
            body.localPosition = Vector3.zero;
            EngineHost.RunFrame();
            Assert.Equal(new Vector3(1f, 2f, 3f), body.localPosition);

            // With the time scale at 0 only unscaled time passes; the panel set to useUnscaledTime
            // still shakes at 0.2 s and is back at its anchored position by 0.55 s.
            Time.timeScale = 0f;
            uiShake.SetTrauma(0.5f);
            EngineHost.RunSeconds(0.2f);
            Assert.NotEqual(new Vector2(5f, 5f), panel.anchoredPosition);
            EngineHost.RunSeconds(0.35f);
            Assert.Equal(new Vector2(5f, 5f), panel.anchoredPosition);
        }

        [Fact]
        public void RotatorsTurnByTheirOwnClock()
        {
            Rotate free = null, unscaled = null, slowed = null, physical = null;
            CharacterTime clock = null;
            Open(() =>
            {
                free = new GameObject("Free").AddComponent<Rotate>();
                unscaled = Build.Add<Rotate>(new GameObject("Unscaled"), ("useUnscaledTime", true));
                clock = new GameObject("Clock").AddComponent<CharacterTime>();
                slowed = Build.Add<Rotate>(new GameObject("Slowed"), ("characterTime", clock));
                var body = new GameObject("Body");
                physical = Build.Add<Rotate>(body, ("rb", body.AddComponent<Rigidbody2D>()));
            });
            // At 90°/s with the time scale at 0.5, the free and rigidbody-driven rotators turn 45°
            // and the unscaled one 90°. The one on the clock turns 22.5°, because the clock's 0.5
            // stacks on top of the time scale.
            clock.characterTimeMultiplier.MultiplyMultiplier(0.5f);
            Time.timeScale = 0.5f;
            var all = new[] { free, unscaled, slowed, physical };
            foreach (Rotate r in all)
            {
                // Each rotator starts from identity, so the z Euler angle read after one second is
                // the whole turn.
                r.transform.rotation = Quaternion.identity;
                r.rotation = new Vector3(0f, 0f, 90f);
            }

            EngineHost.RunSeconds(1f);
            Assert.Equal(new[] { 45f, 90f, 22.5f, 45f }, all.Select(r => (float)Math.Round(r.transform.eulerAngles.z, 1)));
        }

        [Fact]
        public void RotateAroundOrbitsOnItsHeightAndKeepZHoldsDepth()
        {
            Transform planet = null, moon = null, free = null, flat = null;
            // Every orbiter turns at π/2 radians a second, a quarter turn in the one second run
            // below; with no target it circles the origin.
            static Transform Orbiter(Vector3 at, Transform target = null)
            {
                var go = new GameObject("Orbiter");
                go.transform.position = at;
                RotateAround orbit = go.AddComponent<RotateAround>();
                orbit.target = target;
                orbit.speed = Mathf.PI / 2f;
                return go.transform;
            }
            Open(() =>
            {
                planet = new GameObject("Planet").transform;
                planet.position = new Vector3(5f, 0f, 5f);
                moon = Orbiter(new Vector3(5f, 3f, 6f), planet);
                free = Orbiter(new Vector3(0f, 2f, 2f));
                flat = Orbiter(new Vector3(0f, 0f, 2f));
                flat.gameObject.AddComponent<KeepZPosition>();
            });

            // The angle is measured from +z toward +x around the planet. The moon starts one unit
            // along +z, so start is 0, and a quarter turn puts it at (6, 3, 5) with its height of
            // 3 unchanged.
            float start = Mathf.Atan2(moon.position.x - 5f, moon.position.z - 5f);
            EngineHost.RunSeconds(1f);
            Vector3 expected = new Vector3(5f + Mathf.Sin(start + Mathf.PI / 2f), 3f, 5f + Mathf.Cos(start + Mathf.PI / 2f));
            Assert.True((expected - moon.position).magnitude < 1e-3f, $"moon at {moon.position}, expected {expected}");
            // The free orbiter keeps its radius of 2 from the origin in the xz plane and its
            // height of 2.
            Assert.Equal(2f, new Vector2(free.position.x, free.position.z).magnitude, 3);
            Assert.Equal(2f, free.position.y);
            // KeepZPosition holds z at 2 while the orbit still carries x past 1.9.
            Assert.Equal(2f, flat.position.z);
            Assert.True(flat.position.x > 1.9f);

            // A destroyed target leaves the origin as the centre.
            float radius = new Vector2(moon.position.x, moon.position.z).magnitude;
            // At (6, 3, 5) the moon is √61 ≈ 7.81 from the origin in the xz plane; once the planet
            // is gone it keeps that radius about the origin.
            Object.DestroyImmediate(planet.gameObject);
            EngineHost.RunSeconds(1f);
            Assert.Equal(radius, new Vector2(moon.position.x, moon.position.z).magnitude, 3);
        }

        [Fact]
        public void ParticleSystemScalerScalesFlaggedSettingsFromTheirOriginals()
        {
            ParticleSystem a = null, b = null;
            ParticleSystemScaler scaler = null;
            Open(() =>
            {
                a = new GameObject("A").AddComponent<ParticleSystem>();
                b = new GameObject("B").AddComponent<ParticleSystem>();
                scaler = new GameObject("Scaler").AddComponent<ParticleSystemScaler>();
            });
            // Particle modules are structs that write through to their system, so setting main and
            // emission here changes a directly.
            ParticleSystem.MainModule main = a.main;
            main.startSizeX = 2f;
            ParticleSystem.EmissionModule emission = a.emission;
            emission.burstCount = 1;
            emission.SetBurst(0, new ParticleSystem.Burst(0f, 4f));
            scaler.particleSystems.Add(new Pair { system = a, scalers = Scalers.SizeX | Scalers.ShapeSizeY | Scalers.EmissionCount | Scalers.BurstCount });
            scaler.particleSystems.Add(new Pair { system = b, scalers = Scalers.SizeZ });

            // Scaling works from stored starting values, not current ones: 3 then 0.5 leaves
            // startSizeX at 2 × 0.5 = 1, not 2 × 3 × 0.5 = 3.
            scaler.SetScale(3f);
            scaler.SetScale(0.5f);
            ParticleSystem.MinMaxCurve size = a.main.startSizeX;
            // Flagged values are halved: burst count 4 becomes 2, the emission rate becomes 5, and
            // b's startSizeZ goes from 1 to 0.5. Unflagged ones, such as a's startSizeY and b's
            // startSizeX, stay at 1.
            Assert.Equal(new[] { 1f, 1f, 1f, 1f, 5f, 2f, 0.5f, 1f }, new[] { size.constantMin, size.constantMax, size.curveMultiplier,
                a.main.startSizeY.constantMax, a.emission.rateOverTimeMultiplier, a.emission.GetBurst(0).count.constantMax,
                b.main.startSizeZ.constantMax, b.main.startSizeX.constantMax });
            // ShapeSizeY halves only the y of the shape scale.
            Assert.Equal(new Vector3(1f, 0.5f, 1f), a.shape.scale);

            // A value changed by hand survives a repeat of the current scale, but a different
            // scale rewrites it from the stored value, here 2 × 1.
            main.startSizeX = 7f;
            scaler.SetScale(0.5f);
            Assert.Equal(7f, a.main.startSizeX.constantMax);
            scaler.SetScale(1f);
            Assert.Equal(2f, a.main.startSizeX.constantMax);
        }

        [Fact]
        public void PresimulatedCopiesStartStaggeredAndIdleBetweenTheMinAndMaxDelay()
        {
            var systems = new List<ParticleSystem>();
            Open(() =>
            {
                // Twenty copies give enough random delays to see the starts spread out.
                for (int i = 0; i < 20; i++)
                {
                    var effect = new GameObject("Effect");
                    ParticleSystem ps = new GameObject("Ps").AddComponent<ParticleSystem>();
                    ps.transform.SetParent(effect.transform);
                    ParticleSystem.MainModule main = ps.main;
                    // Each copy plays one two-second run, then idles between 1 and 3 s before
                    // playing again.
                    main.duration = 2f;
                    main.loop = false;
                    var presimulate = effect.AddComponent<PresimulateWithRandomDelay>();
                    presimulate.particleSystems = new List<ParticleSystem> { ps };
                    presimulate.minDelayAfter = 1f;
                    presimulate.maxDelayAfter = 3f;
                    systems.Add(ps);
                }
            });

            // One letter a frame per copy, P while playing; runs of equal letters are plays and idle spells.
            var frames = systems.Select(_ => new StringBuilder()).ToList();
            // Fourteen seconds of frames at 60 a second, long enough for several play and idle
            // cycles per copy.
            for (int f = 0; f < 14 * 60; f++)
            {
                EngineHost.RunFrame();
                for (int i = 0; i < systems.Count; i++)
                {
                    frames[i].Append(systems[i].isPlaying ? 'P' : '.');
                }
            }

            foreach (StringBuilder copy in frames)
            {
                List<string> runs = Regex.Matches(copy.ToString(), @"P+|\.+").Select(m => m.Value).ToList();
                // The first run, play or idle, may last anywhere from 1 to 121 frames; the last
                // run is skipped below because the end of recording cuts it off.
                Assert.InRange(runs[0].Length, 1, 121);
                foreach (string run in runs.Skip(1).SkipLast(1))
                {
                    // Middle plays last 2 s (120 frames) and idle spells 1 to 3 s (60 to 180
                    // frames), each with two frames of slack.
                    Assert.InRange(run.Length, run[0] == 'P' ? 118 : 58, run[0] == 'P' ? 122 : 182);
                }
            }
            // The frame at which each copy first stops, in 0.1 s buckets, must take at least four
            // distinct values across the twenty, so they do not all start together; a copy that
            // never stops gives -1, which integer division turns into 0.
            Assert.True(frames.Select(f => f.ToString().IndexOf('.') / 6).Distinct().Count() >= 4);
        }

        [Fact]
        public void ControlTrackSeedsChangeOnEveryPlay()
        {
            PlayableDirector director = null;
            ControlPlayableAsset first = null, second = null;
            Open(() =>
            {
                var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
                var track = timeline.CreateTrack<ControlTrack>();
                first = (ControlPlayableAsset)track.CreateClip<ControlPlayableAsset>(1.0).asset;
                second = (ControlPlayableAsset)track.CreateClip<ControlPlayableAsset>(1.0).asset;
                var go = new GameObject("Director");
                // Play on awake is off, so the first Play below is the test's own and the seeds
                // are read right after it.
                director = Build.Add<PlayableDirector>(go, ("_playableAsset", timeline), ("_playOnAwake", false));
                Build.Add<RandomizeControlTrackSeeds>(go, ("playableDirector", director));
            });

            // The two clips get different seeds, and a Stop followed by Play gives both new ones.
            director.Play();
            uint a = first.particleRandomSeed, b = second.particleRandomSeed;
            Assert.NotEqual(a, b);
            director.Stop();
            director.Play();
            Assert.NotEqual(a, first.particleRandomSeed);
            Assert.NotEqual(b, second.particleRandomSeed);
        }

        [Fact]
        public void DialogueCameraAndBackdropFollowTheMouse()
        {
            Transform camera = null;
            RectTransform backdrop = null;
            Open(() =>
            {
                // The mouse is set before the components start, so the backdrop's first position
                // already reflects it: (-75, 0).
                EngineHost.SetMousePosition(new Vector3(1920f, 540f, 0f));
                camera = new GameObject("Camera").transform;
                camera.position = new Vector3(0f, 0f, -10f);
                camera.gameObject.AddComponent<CameraFollowMouse>();
                backdrop = (RectTransform)Build.Ui("Backdrop").transform;
                backdrop.gameObject.AddComponent<DialogueBackground>();
            });
            Assert.Equal(new Vector2(-75f, 0f), backdrop.anchoredPosition);

            EngineHost.SetMousePosition(new Vector3(960f, 1080f, 0f));
            // Over six seconds the camera settles within 0.01 of (0, 0.5625, -10), while the
            // backdrop moves only 3 to about 6 units, towards larger x and negative y.
            EngineHost.RunSeconds(6f);
            Assert.True((new Vector3(0f, 0.5625f, -10f) - camera.position).magnitude < 0.01f, camera.position.ToString());
            float travelled = (backdrop.anchoredPosition - new Vector2(-75f, 0f)).magnitude;
            Assert.InRange(travelled, 3f, 6.05f);
            Assert.True(backdrop.anchoredPosition.x > -75f && backdrop.anchoredPosition.y < 0f);
        }

        [Fact]
        public void QuitsOnlyOnItsKey()
        {
            Open(() => new GameObject("Quit").AddComponent<QuitGameOnKeypress>());
            // Space does nothing; only Escape asks the host to quit.
            EngineHost.PressKey(KeyCode.Space);
            EngineHost.RunFrame();
            Assert.False(EngineHost.QuitRequested);
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFrame();
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void PoolsPrewarmReuseResetAndFreeWhatAnUnloadingSceneHolds()
        {
            Pool fxPool = null;
            Poolable fx = null, other = null;
            Transform anchor = null;
            Open(() =>
            {
                // The Fx prefab carries a child with an event receiver and a character clock, the
                // parts a freed object is expected to reset; poolPrefab goes to the manager, which
                // later makes a pool for Other.
                Pool poolPrefab = EngineHost.CreatePrefab("Pool").AddComponent<Pool>();
                fx = EngineHost.CreatePrefab("Fx").AddComponent<Poolable>();
                GameObject model = EngineHost.CreatePrefab("Model", fx.transform);
                model.AddComponent<AnimationEventReceiver>();
                model.AddComponent<CharacterTime>();
                other = EngineHost.CreatePrefab("Other").AddComponent<Poolable>();
                var manager = new GameObject("PoolManager");
                var poolGo = new GameObject("FxPool");
                poolGo.transform.SetParent(manager.transform);
                fxPool = Build.Add<Pool>(poolGo, ("prefab", fx), ("prewarmCount", 2));
                Build.Add<PoolManager>(manager, ("poolPrefab", poolPrefab));
            }, () => anchor = new GameObject("Anchor").transform);

            // Prewarming leaves two copies as children of the pool before any request.
            Assert.Equal(2, fxPool.transform.childCount);
            Poolable[] prewarmed = fxPool.GetComponentsInChildren<Poolable>(true);
            // Given an anchor, the pool hands out a prewarmed copy, still inactive, moved into the
            // anchor's scene, here the additively loaded ComponentContent.
            Poolable a = fxPool.GetDeactivatedObject(anchor);
            Assert.Contains(a, prewarmed);
            Assert.False(a.gameObject.activeSelf);
            Assert.Equal("ComponentContent", a.gameObject.scene.name);

            a.gameObject.SetActive(true);
            var receiver = a.GetComponentInChildren<AnimationEventReceiver>();
            receiver.OnAnimationEvent += _ => { };
            var clock = a.GetComponentInChildren<CharacterTime>();
            clock.characterTimeMultiplier.MultiplyMultiplier(2f);
            EngineHost.RunFrames(3);
            // Freeing twice acts as freeing once. The object goes back under the pool inactive,
            // its event handlers are cleared, and its clock returns to time 0 and a local
            // multiplier of 1.
            a.Free();
            a.Free();
            Assert.False(a.gameObject.activeSelf);
            Assert.Same(fxPool.transform, a.transform.parent);
            Assert.Null(receiver.OnAnimationEvent);
            Assert.Equal(0f, clock.time);
            Assert.Equal(1f, clock.localMultiplier);

            // The copy just freed comes back first, then the other prewarmed one; the third
            // request makes a fresh copy beyond the prewarm count.
            Poolable b = fxPool.GetDeactivatedObject(anchor);
            Poolable c = fxPool.GetDeactivatedObject();
            Poolable d = fxPool.GetDeactivatedObject();
            Assert.Same(a, b);
            Assert.Contains(c, prewarmed);
            Assert.DoesNotContain(d, prewarmed);
            b.gameObject.SetActive(true);
            c.gameObject.SetActive(true);
            // Only objects in build scene 1 are freed: b, placed beside the anchor, goes back to
            // the pool, while c, handed out without an anchor, stays active.
            PoolManager.Instance.FreeAllObjects(1);
            Assert.Same(fxPool.transform, b.transform.parent);
            Assert.False(b.gameObject.activeSelf);
            Assert.True(c.gameObject.activeSelf);
            // After scene 1 unloads, b is still handed out because it was already back under the
            // pool.
            SceneManager.UnloadSceneAsync(1);
            EngineHost.RunFrame();
            Assert.Same(b, fxPool.GetDeactivatedObject());
            // With no scene index, every handed-out object is freed, c included.
            PoolManager.Instance.FreeAllObjects();
            Assert.False(c.gameObject.activeSelf);

            Poolable loose = Object.Instantiate(fx);
            // Freeing a copy that no pool made logs exactly one message.
            Assert.Single(LibraryTests.Logged(loose.Free));
            // Asking for an object of a prefab with no pool yet makes a pool for it, known to the
            // manager and parented under it.
            Poolable fromOther = PoolManager.GetDeactivatedObject<Poolable>(other);
            Assert.Same(fromOther.pool, PoolManager.Instance.GetPool(other));
            Assert.Same(PoolManager.Instance.transform, fromOther.pool.transform.parent);
            PoolManager first = PoolManager.Instance;
            // After one frame the loose copy compares equal to null under Unity's destroyed-object
            // check, only one manager exists, and the first is still Instance.
            new GameObject("Duplicate").AddComponent<PoolManager>();
            EngineHost.RunFrame();
            Assert.True(loose == null);
            Assert.Single(Object.FindObjectsByType<PoolManager>(FindObjectsSortMode.None));
            Assert.Same(first, PoolManager.Instance);
        }

        [Fact]
        public void LazyComponentRetriesAMissingPartAndKeepsAFoundOne()
        {
            KeepZPosition owner = null;
            Open(() => owner = new GameObject("Owner").AddComponent<KeepZPosition>());
            // While the part is missing the lookup keeps trying, so the first Get returns null and
            // a later read finds the body added afterwards.
            var lazy = new LazyComponent<Rigidbody2D>(owner);
            Assert.Null(lazy.Get());
            Rigidbody2D body = owner.gameObject.AddComponent<Rigidbody2D>();
            Assert.Same(body, (Rigidbody2D)lazy);
            // Once found, the body is cached: after it is destroyed and replaced, the lazy
            // reference still returns the destroyed one rather than the new one.
            Object.DestroyImmediate(body);
            owner.gameObject.AddComponent<Rigidbody2D>();
            Assert.Same(body, lazy.Get());
        }
    }
}
