/*
 * Serializable model that mixes a string, a float, a Guid and a Unity Vector3 behind public
 * auto-properties.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

public class SampleObject
{
    public SampleObject()
    {}

    public string StringProperty { get; set; }
    public float FloatProperty { get; set; }
    public Guid GuidProperty { get; set; }
    public Vector3 VectorProperty { get; set; }
}
