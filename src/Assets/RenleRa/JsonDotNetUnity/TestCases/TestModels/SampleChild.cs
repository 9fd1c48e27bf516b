/*
 * Extends SampleBase with a list and an int-keyed dictionary of SimpleClassObject; both start
 * null, because the constructor sets nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.RenleRa.JsonDotNetUnity.TestCases.TestModels
{
    public class SampleChild : SampleBase
    {
        public SampleChild()
            : base()
        {
                
        }

        #region proeprties
        public List<SimpleClassObject> ObjectList { get; set; }
        public Dictionary<int, SimpleClassObject> ObjectDictionary { get; set; }
        #endregion
    }
}
