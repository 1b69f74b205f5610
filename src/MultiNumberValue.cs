/*
 * Dictionary of factors keyed by owner object, with helpers for their product, maximum and
 * minimum.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MultiNumberValue : Dictionary<object,float>
{
    public MultiNumberValue() : base() { }
    public MultiNumberValue(int capacity) : base(capacity) { }

    /// <summary>
    /// An empty dictionary yields 1; values 0.5 and 2 also give 1.
    /// </summary>
    public float TotalValueMultiply => Count <= 0 ? 1 : this.Values.Aggregate((a, b) => a * b);
    /// <summary>
    /// Max and Min throw on an empty dictionary.
    /// </summary>
    public float MaxValue => this.Values.Max();

    public float MinValue => this.Values.Min();

    /// <summary>
    /// Overwrites an existing key instead of throwing, unlike Dictionary.Add.
    /// </summary>
    public void Add(object key, float value)
    {
        this[key] = value;
    }
}
