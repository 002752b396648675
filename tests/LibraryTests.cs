/*
 * Checks the shared helper types with xUnit: modifier lists and the ModifiedFloat values built on
 * them, overrides, a multi-value map, weighted picks and sampling, list and string helpers, a
 * structural comparer, the task-to-coroutine wrapper, custom reactive values, scene index lookup
 * and the database dropdowns. Each test builds its objects directly and checks the results. Logged
 * captures what a call writes to the error stream, so a test can count the warnings and errors it
 * produced. The scene test resets EngineHost before registering its scenes, and the dropdown test
 * restores the database entry it changes, since that database is one shared instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Sirenix.OdinInspector;
using SYVILIO.Game;
using SYVILIO.Meta;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        /// <summary>Runs action and returns the warnings and errors it logged (Debug writes them to stderr).</summary>
        internal static List<string> Logged(Action action)
        {
            TextWriter error = Console.Error;
            var logs = new StringWriter();
            // Lines go into a private buffer only for the length of the action.
            Console.SetError(logs);
            try
            {
                action();
            }
            finally
            {
                // The writer is put back in finally, so an action that throws cannot leave later
                // tests writing into this discarded buffer.
                Console.SetError(error);
            }

            // Only lines that begin with one of these two prefixes are kept, so ordinary log
            // output is not counted. Splitting on '\n' alone still matches CRLF output, because
            // only the start of each line is tested.
            return logs.ToString().Split('\n').Where(l => l.StartsWith("Warning: ") || l.StartsWith("Error: ")).ToList();
        }

        [Fact]
        public void ModifierListAppliesAddsMultipliersFlatsAndOneSet()
        {
            var list = new ModifierList("Speed");
            int changes = 0;
            list.OnMultiplierListChanged.AddListener(_ => changes++);
            // The two additions sum to 0.5 and the doubling multiplies, so the factor is (1 + 0.5)
            // × 2 = 3.
            list.AddToMultiplier(0.2f);
            list.AddToMultiplier(0.3f);
            list.MultiplyMultiplier(2f);
            list.AddFlat(5f);
            // The flat is added before the factor: (10 + 5) × 3 = 45. With no base given the
            // result is 18 = (1 + 5) × 3, so the default base is 1.
            Assert.Equal(45f, list.GetValue(10f), 3);
            Assert.Equal(18f, list.GetValue(), 3);

            list.AddSet(4f);
            // A set value replaces both the base and the flat, giving 4 × 3 = 12.
            Assert.Equal(12f, list.GetValue(10f), 3);
            // Adding a second set while one is held logs exactly one warning or error.
            Assert.Single(Logged(() => list.AddSet(6f)));
            // Removing one of two held sets also logs once.
            Assert.Single(Logged(() => list.RemoveSet(4f)));
            // The set that remains, 6, now applies: 6 × 3 = 18.
            Assert.Equal(18f, list.GetValue(10f), 3);
            list.RemoveSet(6f);
            // With no set left the result is back to (10 + 5) × 3.
            Assert.Equal(45f, list.GetValue(10f), 3);

            list.UnmultiplyMultiplier(3f);
            list.RemoveFromMultiplier(0.3f);
            list.RemoveFlat(5f);
            // 24 = 10 × (1 + 0.2) × 2. The 0.3 and the flat came off, but the doubling is still in
            // place after unmultiplying by 3, a factor that was never applied.
            Assert.Equal(24f, list.GetValue(10f), 3);
            // Eleven calls since the listener was added produced ten notifications, so one of them
            // sent none.
            Assert.Equal(10, changes);

            list.Clear();
            // After Clear the base passes through unchanged. Clear itself sent no notification.
            Assert.Equal(10f, list.GetValue(10f));
            Assert.Equal(10, changes);
            // A RemoveSet with nothing to remove both logs and notifies.
            Assert.Single(Logged(() => list.RemoveSet(1f)));
            Assert.Equal(11, changes);
        }

        [Fact]
        public void ModifiedFloatAppliesItsListsInOrderAndCanonicalisesSlashes()
        {
            var hub = new UpgradeHub();
            // A gets the factor 1.5 and B adds 2. A ModifiedFloat applies its lists in the order
            // they are named.
            hub.GetModifierList("A").AddToMultiplier(0.5f);
            hub.GetModifierList("B").AddFlat(2f);
            // A then B gives 10 × 1.5 + 2 = 17. B then A gives (10 + 2) × 1.5 = 18.
            Assert.Equal(17f, new ModifiedFloat(10f, new List<string> { "A", "B" }).GetValue(hub), 3);
            Assert.Equal(18f, new ModifiedFloat(10f, new List<string> { "B", "A" }).GetValue(hub), 3);
            // Without a hub the base value is returned unmodified.
            Assert.Equal(10f, new ModifiedFloat(10f, "A").GetValue(null));

            // Unnamed lists are never kept, so what is put on them is lost.
            hub.GetModifierList("").AddFlat(5f);
            Assert.Equal(1f, new ModifiedFloat(1f, "").GetValue(hub));
            // The map still holds only A and B.
            Assert.Equal(2, hub.multiplierMap.Count);

            hub.GetModifierList("Char_Speed").MultiplyMultiplier(3f);
            var slashed = new ModifiedFloat(1f, "Char/Speed");
            // Before serialisation the name is used as written. No multiplier reaches it, so the
            // base 1 comes back.
            Assert.Equal(1f, slashed.GetValue(hub));
            ((ISerializationCallbackReceiver)slashed).OnBeforeSerialize();
            // OnBeforeSerialize rewrites the slash as an underscore, so the value now reads
            // Char_Speed and gets 1 × 3.
            Assert.Equal(3f, slashed.GetValue(hub));
        }

        [Fact]
        public void ModifiedFloatSubscriptionsFollowEachListAndAreRemovedWhole()
        {
            var hub = new UpgradeHub();
            // One value reads two lists, so a single subscription reports changes to either of
            // them.
            var value = new ModifiedFloat(1f, new List<string> { "A", "B" });
            int calls = 0;
            Action<ModifiedFloat> onUpdate = changed =>
            {
                // The callback receives the ModifiedFloat itself, not the list that changed.
                Assert.Same(value, changed);
                calls++;
            };
            value.SubscribeToUpdates(hub, onUpdate);
            hub.GetModifierList("A").AddFlat(1f);
            hub.GetModifierList("B").AddFlat(1f);
            Assert.Equal(2, calls);

            // Subscribing the same handler again logs once and adds no second call per change.
            Assert.Single(Logged(() => value.SubscribeToUpdates(hub, onUpdate)));
            hub.GetModifierList("A").AddFlat(1f);
            // One more change brought one more call, giving 3 and not 4.
            Assert.Equal(3, calls);

            // Unsubscribing removes the handler from both lists at once.
            value.UnsubscribeFromUpdates(hub, onUpdate);
            hub.GetModifierList("A").AddFlat(1f);
            hub.GetModifierList("B").AddFlat(1f);
            Assert.Equal(3, calls);
            // A second unsubscribe finds nothing left to remove and logs once.
            Assert.Single(Logged(() => value.UnsubscribeFromUpdates(hub, onUpdate)));
        }

        [Fact]
        public void OverridesGiveTheirValueOnlyWhileEnabled()
        {
            var number = new IntOverride(false, 5);
            // Built disabled, so valueOr gives the fallback and value reads as null.
            Assert.Equal(1, number.valueOr(1));
            Assert.Null(number.value);
            // For the int override, assigning a number enables it, so valueOr now gives 7.
            number.value = 7;
            Assert.Equal(7, number.valueOr(1));
            // Assigning null disables it but keeps the 7, which comes back once isEnabled is set
            // again.
            number.value = null;
            Assert.Equal(1, number.valueOr(1));
            number.isEnabled = true;
            Assert.Equal(7, number.value);
            // The implicit conversion from a plain value yields a disabled override.
            Override<float> implicitly = 3f;
            Assert.Null(implicitly.value);

            var text = new StringOverride(false, "a");
            Assert.Equal("b", text.valueOr("b"));
            // For the string override, assigning only stores the value. The override stays
            // disabled, so value still reads null until it is enabled.
            text.value = "c";
            Assert.Null(text.value);
            text.isEnabled = true;
            Assert.Equal("c", text.valueOr("b"));
            // Here null is stored as the value and the override stays enabled, so valueOr returns
            // null instead of the fallback.
            text.value = null;
            Assert.True(text.isEnabled);
            Assert.Null(text.valueOr("b"));
        }

        [Fact]
        public void MultiMapKeepsOneLiveListPerKey()
        {
            var map = new MultiMap<string, int> { { "a", 1 }, { "a", 2 }, { "b", 3 } };
            // Count totals the values across all keys, not the number of keys.
            Assert.Equal(3, map.Count);
            // Enumeration yields one pair per value, here a's two values and then b's.
            Assert.Equal(new[] { "a:1", "a:2", "b:3" }, map.Select(p => $"{p.Key}:{p.Value}"));
            // Reading a missing key creates an empty list and stores it under that key.
            Assert.Empty(map["c"]);
            Assert.Contains("c", map.Keys);
            // The list returned is the one the map holds, so adding to it raises Count.
            map["c"].Add(4);
            Assert.Equal(4, map.Count);
            // Clear empties every list but keeps the keys: three keys remain while the map
            // enumerates nothing.
            map.Clear();
            Assert.Equal(0, map.Count);
            Assert.Equal(3, map.Keys.Count());
            Assert.Empty(map);
        }

        [Fact]
        public void WeightedDrawsFollowTheWeightsWithoutReplacement()
        {
            var items = new[] { "light", "heavy" };
            Func<string, float> weight = s => s == "heavy" ? 3f : 1f;
            // Weights 1 and 3 give cumulative bounds 1 and 4 in array order. 2.5 falls in heavy's
            // range and 0.5 in light's, and 9, past the total of 4, still picks the last item.
            Assert.Equal("heavy", items.GetObjectBasedOnWeights(2.5f, weight));
            Assert.Equal("light", items.GetObjectBasedOnWeights(0.5f, weight));
            Assert.Equal("heavy", items.GetObjectBasedOnWeights(9f, weight));

            var random = new System.Random(1);
            int heavyFirst = 0;
            // With weights 9 and 1, heavy should come first about 90% of the time, 360 of 400
            // draws. The range leaves room for the seeded spread.
            for (int i = 0; i < 400; i++)
            {
                var draws = new WeightedSampler<string>(items, random, s => s == "heavy" ? 9f : 1f).ItemsWithoutReplacement().ToList();
                // Without replacement, each sequence of draws holds both items exactly once.
                Assert.Equal(2, draws.Distinct().Count());
                heavyFirst += draws[0] == "heavy" ? 1 : 0;
            }
            Assert.InRange(heavyFirst, 330, 390);

            // Duplicates collapse; zero weights still draw; a second enumeration goes on with what is left.
            var sampler = new WeightedSampler<int>(new[] { 1, 1, 2, 3 }, random, _ => 0f);
            int first = sampler.ItemsWithoutReplacement().First();
            // The second enumeration yields the two items the first left, and together with the
            // first draw they make 1, 2, 3.
            Assert.Equal(new[] { 1, 2, 3 }, sampler.ItemsWithoutReplacement().Append(first).OrderBy(x => x));
        }

        [Fact]
        public void ListResizeAndShuffle()
        {
            var list = new List<int> { 1, 2, 3, 4 };
            // Shrinking drops items from the end.
            list.Resize(2);
            Assert.Equal(new[] { 1, 2 }, list);
            // Growing fills the new slots from the factory.
            list.Resize(4, () => 9);
            Assert.Equal(new[] { 1, 2, 9, 9 }, list);
            // Without a factory, new slots get default(int), which is 0.
            list.Resize(5);
            Assert.Equal(new[] { 1, 2, 9, 9, 0 }, list);

            var seen = new HashSet<string>();
            var random = new System.Random(3);
            // With a fixed seed, 200 shuffles of three items must reach all 3! = 6 orders while
            // always keeping the same elements.
            for (int i = 0; i < 200; i++)
            {
                var order = new List<int> { 1, 2, 3 };
                order.Shuffle(random);
                Assert.Equal(new[] { 1, 2, 3 }, order.OrderBy(x => x));
                seen.Add(string.Join("", order));
            }
            Assert.Equal(6, seen.Count);
        }

        [Fact]
        public void StringFallbacksAndEndExclusiveSubstrings()
        {
            // Null and empty both take the fallback; whitespace counts as content.
            Assert.Equal("(none)", ((string)null).OrIfEmpty("(none)"));
            Assert.Equal("(none)", "".OrIfEmpty("(none)"));
            Assert.Equal(" ", " ".OrIfEmpty("(none)"));
            // The end index is exclusive, so 1 to 4 covers b, c and d.
            Assert.Equal("bcd", "abcdef".SubstringTo(1, 4));
            // An end before the start throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => "abc".SubstringTo(2, 1));
        }

        [Fact]
        public void StructuralComparerKeysArraysAndTuplesByContent()
        {
            // Arrays hash and compare by their elements and order, so a fresh [1, 2] is found and
            // [2, 1] is not.
            var byArray = new HashSet<int[]>(StructuralEqualityComparer<int[]>.Default) { new[] { 1, 2 } };
            Assert.True(byArray.Contains(new[] { 1, 2 }) && !byArray.Contains(new[] { 2, 1 }));
            var comparer = StructuralEqualityComparer<object>.Default;
            // The comparison reaches inside tuples that hold arrays.
            Assert.True(comparer.Equals(Tuple.Create(new[] { 1 }, "a"), Tuple.Create(new[] { 1 }, "a")));
            Assert.True(comparer.Equals("ab", "a" + "b"));
            // Objects with no content to compare fall back to reference equality.
            Assert.False(comparer.Equals(new object(), new object()));
        }

        [Fact]
        public void TaskCoroutineWaitsAndRethrowsOnlyFaults()
        {
            var source = new TaskCompletionSource<int>();
            // The wrapper keeps yielding while the task is pending, so a coroutine goes on
            // waiting.
            IEnumerator wait = source.Task.AsIEnumerator();
            Assert.True(wait.MoveNext());
            Assert.True(wait.MoveNext());
            source.SetResult(1);
            // Once the task completes, the enumeration ends.
            Assert.False(wait.MoveNext());

            var cancelled = new TaskCompletionSource<int>();
            cancelled.SetCanceled();
            // A cancelled task ends the enumeration without throwing. Only a faulted task throws,
            // and it throws AggregateException.
            Assert.False(((Task)cancelled.Task).AsIEnumerator().MoveNext());
            Assert.Throws<AggregateException>(() => Task.FromException(new InvalidOperationException()).AsIEnumerator().MoveNext());
        }

        [Fact]
        public void OptionalTryGet()
        {
            Assert.True(((int?)4).TryGet(out int got));
            Assert.Equal(4, got);
            // An empty nullable returns false and sets the out value to default, which is 0.
            Assert.False(((int?)null).TryGet(out got));
            Assert.Equal(0, got);
        }

        [Fact]
        public void CustomReactableStoresAndNotifiesOnlyWhenTheComparerSaysDifferent()
        {
            int notes = 0;
            // The comparer treats values within 0.5 of each other as the same. Only a value it
            // calls different is stored and notified.
            var near = new CustomReactable<float>(1f, (a, b) => Math.Abs(a - b) < 0.5f) { OnValueChanged = () => notes++ };
            // 1.2 is within 0.5 of 1, so it is dropped without a notice.
            near.value = 1.2f;
            Assert.Equal(1f, near.value);
            // 2 differs by 1, so it is stored and notifies once.
            near.value = 2f;
            Assert.Equal(2f, (float)near);
            Assert.Equal(1, notes);

            // With a null comparer, no assignment is stored.
            var never = new CustomReactable<int>(1, null);
            never.value = 5;
            Assert.Equal(1, never.value);

            // Equality compares the held value, whether against another Reactable, a raw value, or
            // on either side of ==.
            Assert.True(near.Equals(new Reactable<float>(2f)));
            Assert.True(near.Equals(2f));
            Assert.True(near == 2f && 2f == near);
            Assert.True(near == new CustomReactable<float>(2f, null));
            // Using == against a null CustomReactable throws NullReferenceException.
            Assert.Throws<NullReferenceException>(() => near == (CustomReactable<float>)null);
        }

        [Fact]
        public void SceneIndexesByPathAndByFileName()
        {
            // Indexes run 0, 1, 2 in registration order after the reset.
            EngineHost.Reset();
            EngineHost.RegisterScene("Assets/Scenes/MapB.unity", () => { });
            EngineHost.RegisterScene("Assets/Scenes/Sub/Map.unity", () => { });
            EngineHost.RegisterScene("Root.unity", () => { });
            // Lookup matches the exact file name without folder or extension, so Map finds index 1
            // and not MapB.
            Assert.Equal(1, SYVILIOSceneUtility.GetBuildIndexBySceneName("Map"));
            Assert.Equal(0, SYVILIOSceneUtility.GetBuildIndexBySceneName("MapB"));
            Assert.Equal(2, SYVILIOSceneUtility.GetBuildIndexBySceneName("Root"));
            // Matching is case-sensitive, and a partial path is not treated as a name.
            Assert.Equal(-1, SYVILIOSceneUtility.GetBuildIndexBySceneName("map"));
            Assert.Equal(-1, SYVILIOSceneUtility.GetBuildIndexBySceneName("Sub/Map"));
            // SceneReference resolves by full path, so a Map.unity in another folder gets -1.
            Assert.Equal(1, new SceneReference("Assets/Scenes/Sub/Map.unity").BuildIndex);
            Assert.Equal(-1, new SceneReference("Assets/Scenes/Map.unity").BuildIndex);
        }

        [Fact]
        public void DatabaseDropdownsListNoneThenEveryEntryInOrder()
        {
            SYVILIODatabase db = SYVILIODatabase.Instance;
            // Formats each dropdown entry as text=value, so whole lists can be compared.
            static IEnumerable<string> Items(StaticValueDropdownAttribute a) => a.GetItems().Select(i => $"{((ValueDropdownItem)i).Text}={i.GetValue()}");
            Ability special = db.abilities[1];
            // Marks one ability special. The finally clears the mark again because the database
            // instance is shared by other tests.
            special.isSpecial = true;
            try
            {
                Assert.Equal(db.abilities.Where(a => a != special).Select(a => $"{a.name} ({a.id})={a.id}").Prepend("<none>="), Items(new AbilityIdAttribute()));
                Assert.Equal(db.abilities.Count + 1, Items(new AbilityIdAttribute { allowSpecial = true }).Count());
            }
            finally
            {
                special.isSpecial = false;
            }

            // Item labels put the category first and show only the first five characters of the
            // id.
            Assert.Equal(db.items.Select(i => $"{i.category}/{i.name} ({i.id.Substring(0, 5)})={i.id}").Prepend("<none>="), Items(new ItemIdAttribute()));
            Assert.Equal(db.jobs.Select(j => $"{j.name} ({j.id})={j.id}").Prepend("<none>="), Items(new JobIdAttribute()));
            Assert.Equal(db.specialUnits.Select(u => $"{u.name} ({u.id})={u.id}").Prepend("<none>="), Items(new SpecialUnitIdAttribute()));
        }
    }
}
