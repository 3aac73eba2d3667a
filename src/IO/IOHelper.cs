/*
 * Reads and writes objects as XML files with XmlSerializer. Loads return null when the file is
 * missing and turn any read or parse failure into ExchangeVersionException. Saves create the
 * target folder, overwrite the file and leave out the default xsi and xsd namespace declarations.
 * Serializers built with extra types are cached in a lock-guarded dictionary; plain ones are built
 * on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using BackupAgent.Utils.Exceptions;

namespace BackupAgent.Utils.IO
{
    public static class IOHelper
    {
        /// <summary>
        /// Holds one empty prefix and namespace pair; passing it to Serialize keeps the xsi and xsd
        /// declarations off the root element.
        /// </summary>
        private static XmlSerializerNamespaces namespaceCleaner;

        /// <summary>
        /// Serializers with extra types are not cached by XmlSerializer itself, so each is made once
        /// here, by type and extra types.
        /// </summary>
        private static readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

        static IOHelper()
        {
            namespaceCleaner = new XmlSerializerNamespaces(new[] {new XmlQualifiedName("","")});
        }

        public static T LoadSerialized<T>(String file) where T : class
        {
            T result = null;

            FileStream _fs = null;
            XmlSerializer _SerializerObj = new XmlSerializer(typeof(T));

            try
            {
                //open file stream
                if (File.Exists(file))
                {
                    _fs = new FileStream(file, FileMode.Open, FileAccess.Read);
                    result = _SerializerObj.Deserialize(_fs) as T;
                    _fs.Close();
                }
            }
            catch (Exception)
            {
                if (_fs != null)
                {
                    _fs.Close();
                }
                // Every failure, including malformed XML or a type mismatch, becomes this
                // exception, and the original exception is not attached as its inner exception.
                throw new ExchangeVersionException("Probably it is the wrong Exchange version");
            }
            
            return result;
        }

        /// <summary>
        /// Reads from the reader's current position; the reader belongs to the caller and is not
        /// closed here. Errors are wrapped as in the file overload.
        /// </summary>
        public static T LoadSerialized<T>(XmlTextReader xmlTextReader) where T : class
        {
            T result = null;

            XmlSerializer _SerializerObj = new XmlSerializer(typeof(T));

            try
            {
                //deserialize the object
                result = _SerializerObj.Deserialize(xmlTextReader) as T;
            }
            catch (Exception)
            {
                throw new ExchangeVersionException("Probably it is the wrong Exchange version");
            }

            return result;
        }

        public static void SaveSerialized<T>(T data, String file) where T : class
        {
            XmlSerializer _SerializerObj = new XmlSerializer(typeof(T));
            SaveSerialized(_SerializerObj, data, file);  
        }

        public static void SaveSerialized<T>(T data, Type[] extraTypes, String file) where T : class
        {
            XmlSerializer _SerializerObj;
            // The key joins full type names with semicolons. T Ns.Profile with extras A and B
            // gives Ns.Profile;A;B, and null extras give Ns.Profile; with a trailing semicolon.
            string key = typeof(T) + ";" + string.Join<Type>(";", extraTypes ?? Type.EmptyTypes);
            // The lock keeps two threads from building and storing a serializer for the same key
            // at once.
            lock (serializers)
            {
                if (!serializers.TryGetValue(key, out _SerializerObj))
                {
                    _SerializerObj = new XmlSerializer(typeof(T), extraTypes);
                    serializers[key] = _SerializerObj;
                }
            }
            SaveSerialized(_SerializerObj, data, file);
        }

        /// <summary>
        /// Errors are passed on after the file is closed. Because FileMode.Create truncates first, a
        /// failure during serialization can leave the file empty or partly written.
        /// </summary>
        private static void SaveSerialized(XmlSerializer serializer, object data, String file)
        {
            FileStream _fs = null;
            try
            {
                string folderName = Path.GetDirectoryName(file);
                // A bare file name gives an empty folder name, and the file is then written in the
                // current directory without creating anything.
                if (folderName != string.Empty && !Directory.Exists(folderName))
                {
                    Directory.CreateDirectory(folderName);
                }

                _fs = new FileStream(file, FileMode.Create);

                //serialize and save
                serializer.Serialize(_fs, data, namespaceCleaner);
                _fs.Close();
            }
            catch (Exception)
            {
                if (_fs != null)
                {
                    _fs.Close();
                }
                throw;
            }
        }

    }
}
