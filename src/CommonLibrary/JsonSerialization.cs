/*
 * Wrappers that let JsonUtility handle a List or a Dictionary. The dictionary form copies its
 * entries into parallel key and value lists before serializing and rebuilds the dictionary from
 * them afterward.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CommonLibrary
{
    /// <summary>
    /// jsonへ変換するためのクラスです(List用)
    /// </summary>
    [System.Serializable]
    public class JsonSerialization<T>
    {
        [SerializeField]
        private List<T> target;

        public JsonSerialization(List<T> target)
        {
            this.target = target;
        }

        public List<T> ToList()
        {
            return target;
        }
    }

    /// <summary>
    /// jsonへ変換するためのクラスです(Hash用)
    /// </summary>
    [System.Serializable]
    public class JsonSerialization<TKey, TValue> : ISerializationCallbackReceiver
    {
        [SerializeField] List<TKey> keys;

        [SerializeField] List<TValue> values;

        Dictionary<TKey, TValue> target;

        public JsonSerialization(Dictionary<TKey, TValue> target)
        {
            this.target = target;
        }

        public Dictionary<TKey, TValue> ToDictionary()
        {
            return target;
        }

        public void OnBeforeSerialize()
        {
            // Keys and Values come from the same unchanged dictionary, so index i in both lists
            // belongs to one entry.
            keys = new List<TKey>(target.Keys);
            values = new List<TValue>(target.Values);
        }

        public void OnAfterDeserialize()
        {
            // Only pairs present in both lists are rebuilt, so 3 keys with 2 values drops the
            // third key; a duplicate key makes Add throw.
            var count = System.Math.Min(keys.Count, values.Count);
            target = new Dictionary<TKey, TValue>(count);
            for (var i = 0; i < count; ++i)
            {
                target.Add(keys[i], values[i]);
            }
        }
    }
}
