/*
 * Keeps Unity objects created for a battle in one list per lifetime bucket, so whole groups can be
 * destroyed together. Each creation helper registers the new object under the bucket chosen by its
 * life value. Remove takes an object out of every bucket, so a later Destroy leaves it alive.
 * Destroy destroys every object in one bucket, or in both the WaveEnd and BattleEnd buckets for
 * All.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame
{
    public static class BattleObjectList
    {
        /// <summary>
        /// Two lists, indexed by casting a BattleObjectLife to int, so any life value whose int is
        /// not 0 or 1 throws when registering.
        /// </summary>
        private static List<Object>[] objects = new[]
        {
            new List<Object>(), new List<Object>(),
        };

        public static GameObject CreateEmpty(BattleObjectLife life = BattleObjectLife.BattleEnd)
        {
            var emptyObject = new GameObject();
            objects[(int)life].Add(emptyObject);
            return emptyObject;
        }

        public static T Instantiate<T>(T prefab, BattleObjectLife life = BattleObjectLife.BattleEnd) where T : Object
        {
            var instance = Object.Instantiate(prefab);
            objects[(int)life].Add(instance);
            return instance;
        }

        public static T Instantiate<T>(T prefab, Transform parent, BattleObjectLife life = BattleObjectLife.BattleEnd)
            where T : Object
        {
            var instance = Object.Instantiate(prefab, parent);
            objects[(int)life].Add(instance);
            return instance;
        }

        public static void Remove(Object instance)
        {
            for (var i = 0; i < objects.Length; i++)
            {
                // Unity's overloaded == is used, and every match in every bucket is removed.
                objects[i].RemoveAll(x => x == instance);
            }
        }

        public static void Destroy(BattleObjectLife target)
        {
            var targetTypes = target == BattleObjectLife.All
                ? new[] {BattleObjectLife.WaveEnd, BattleObjectLife.BattleEnd}
                : new[] {target};

            for (var type = 0; type < targetTypes.Length; type++)
            {
                var index = (int) targetTypes[type];
                var objectsByLife = objects[index];
                for (var i = 0; i < objectsByLife.Count; i++)
                {
                    Object.Destroy(objectsByLife[i]);
                    // Slots are set to null rather than removed, so the list length does not
                    // change.
                    objectsByLife[i] = null;
                }
            }
        }
    }
}
