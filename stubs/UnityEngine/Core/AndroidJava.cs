// Stand-in for the Unity engine (UnityEngine.AndroidJavaClass / AndroidJavaObject): the bridge to Android's Java
// classes. There is no Java VM here: an object-valued call hands back a proxy object, and the few platform values
// the code reads (locale, android_id, Build fields) are answered from this machine; anything else is empty.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(m_ClassName + "." + methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(m_ClassName + "." + methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>(m_ClassName + "." + fieldName, new object[0]);
        }

        public void Dispose()
        {
        }

        private static T Answer<T>(string member, object[] args)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
            {
                return (T)(object)new AndroidJavaObject(member);
            }
            if (typeof(T) == typeof(string))
            {
                return (T)(object)StringValue(member, args);
            }
            return default(T);
        }

        private static string StringValue(string member, object[] args)
        {
            if (member.EndsWith(".getCountry", StringComparison.Ordinal))
            {
                return RegionInfo.CurrentRegion.TwoLetterISORegionName;
            }
            if (member.EndsWith(".toString", StringComparison.Ordinal))
            {
                return CultureInfo.CurrentCulture.Name.Replace('-', '_');
            }
            if (member == "android.provider.Settings$Secure.getString" && args.Length > 1 && "android_id".Equals(args[1]))
            {
                // a 64-bit hex id, stable for this machine and user, as android_id is for a device
                using (var sha = SHA256.Create())
                {
                    byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    var id = new StringBuilder();
                    for (int i = 0; i < 8; i++) id.Append(hash[i].ToString("x2"));
                    return id.ToString();
                }
            }
            if (member == "android.os.Build.MANUFACTURER")
            {
                return "unknown";
            }
            return null;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
