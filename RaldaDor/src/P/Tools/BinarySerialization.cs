/*
 * Converts serializable objects to BinaryFormatter bytes or Base64 text and back. The string
 * methods wrap the byte-array methods, and the generic overloads cast the untyped result with
 * "as", so a result of a different type comes back as null rather than throwing.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


namespace P.Tools
{
    public class BinarySerialization
    {

        public static string SerializeObjectToString(object o)
        {
            var byteArray = SerializeObjectToByteArray(o);
            return (byteArray == null) ? null : Convert.ToBase64String(byteArray);
        }
        public static byte[] SerializeObjectToByteArray(object o)
        {
            // A type not marked serializable yields null instead of an exception, and
            // SerializeObjectToString passes that null on; o itself must not be null, since
            // GetType is called on it.
            if (!(o.GetType().IsSerializable))
            {
                return null;
            }

            using (MemoryStream memStream = new MemoryStream())
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(memStream, o);
                return memStream.ToArray();
            }
        }
        public static object DeserializeObject(string str)
        {
            return DeserializeObject(Convert.FromBase64String(str));
        }
        public static object DeserializeObject(byte[] byteArray)
        {
            using (MemoryStream memStream = new MemoryStream(byteArray))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                return binaryFormatter.Deserialize(memStream);
            }
        }

        public static T DeserializeObject<T>(byte[] byteArray) where T : class
        {
            return DeserializeObject(byteArray) as T;
        }
        public static T DeserializeObject<T>(string str) where T : class
        {
            return DeserializeObject(str) as T;
        }
    }
}
