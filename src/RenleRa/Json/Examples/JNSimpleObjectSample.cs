/*
 * Shows two round-trips of the same JNSimpleObjectModel and logs a field of each copy.
 * JNSimpleObjectSample goes through a JSON string with JsonConvert. JNBsonSample goes through BSON
 * bytes in a MemoryStream: the writer must finish before the stream's bytes are taken, and those
 * bytes are read back through a second stream over the same array.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace RenleRa.Json.Examples
{
    public class JNSimpleObjectSample
    {
        public void Sample()
        {
            // Declare Simple Model Object
            var simpleObject = new JNSimpleObjectModel()
            {
                IntValue = 5,
                FloatValue = 4.98f,
                StringValue = "Simple Object",
                IntList = new List<int>() { 4, 7, 25, 34 },
                ObjectType = JNObjectType.BaseClass
            };

            // Serialize
            string buffer = JsonConvert.SerializeObject ( simpleObject);

            // Deserialize
            var copy = JsonConvert.DeserializeObject<JNSimpleObjectModel>(buffer);


            // Log Some Random Data
            Debug.Log (copy.IntList.Count);
        }
    }

    public class JNBsonSample
    {
        public void Sample()
         {
            // Declare Simple Model Object
            var simpleObject = new JNSimpleObjectModel()
            {
                IntValue = 5,
                FloatValue = 4.98f,
                StringValue = "Simple Object",
                IntList = new List<int>() { 4, 7, 25, 34 },
                ObjectType = JNObjectType.BaseClass
            };

            byte[] buffer = new byte[0];
            using (var ms = new System.IO.MemoryStream ( ))
            {
                // ToArray runs only after this block disposes the writer, so the bytes are taken
                // once the writer is done with them.
                using (var writer = new Newtonsoft.Json.Bson.BsonWriter ( ms ))
                {
                    var serializer = new JsonSerializer ( );
                    serializer.Serialize ( writer, simpleObject );
                }

                // ToArray copies the stream's contents, so buffer stays usable after this stream
                // is disposed, and it feeds the reader below.
                buffer = ms.ToArray ( );

                // Base64 turns the binary BSON into printable text for the log.
                string b64 = System.Convert.ToBase64String ( buffer );
                Debug.Log ( b64 );
            }

            JNSimpleObjectModel copy = null;
            // A new stream wraps the same array, and reading starts at position zero.
            using (var ms = new System.IO.MemoryStream ( buffer ))
            {
                using (var reader = new Newtonsoft.Json.Bson.BsonReader ( ms ))
                {
                    var serializer = new JsonSerializer ( );
                    copy = serializer.Deserialize<JNSimpleObjectModel> ( reader );
                }
            }

            // copy stays null if deserialization returns nothing, and in that case the log is
            // skipped.
            if (copy != null)
            {
                Debug.Log ( copy.StringValue );
            }
        }
    }

    public class JNSimpleObjectModel
    {
        public int IntValue { get; set; }
        public float FloatValue { get; set; }
        public string StringValue { get; set; }
        public List<int> IntList { get; set; }
        public JNObjectType ObjectType { get; set; }
    }

    public class JNSubClassModel : JNSimpleObjectModel
    {
        public string SubClassStringValue { get; set; }
    }
}
