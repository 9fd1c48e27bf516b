/*
 * Model base holding a text, a number and a Unity Vector3, each behind a public settable
 * auto-property.
 */
using UnityEngine;

namespace Assets.RenleRa.JsonDotNetUnity.TestCases.TestModels
{
    public class SampleBase
    {
        public SampleBase()
        {

        }

        #region properties
        public string TextValue { get; set; }
        public int NumberValue { get; set; }
        public Vector3 VectorValue { get; set; }
        #endregion
    }
}
