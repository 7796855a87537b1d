/*
 * Reads and writes objects as XML through the file streams that FileHelper opens, using an
 * XmlSerializer built for the type the caller passes. Load returns null only when no stream is
 * available. An existing but empty file is reopened and read; as it holds no object, the bare
 * placeholder is passed to Save under the same name and returned. A storage device selector
 * callback opens a storage container and creates an empty save file in it if none exists.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;

namespace GlasshouseEngine.Helpers
{
    // a collection of methods that assist with serialization.
    public class SerializationHelper
    {
        private static StorageDevice device = null;

        public static object Load(string fileName, Type ReturnType)
        {
            // Starting from a bare object means that a null deserialization result returns this
            // placeholder rather than null.
            object returnObject = new object();
            FileStream stream = FileHelper.LoadGameContentFile(fileName);
            if (stream == null)
            {
                return null;
            }

            if (stream.Length == 0)
            {
                stream.Close();
                stream = FileHelper.LoadGameContentFile(fileName);
                if (stream != null)
                {
                    try
                    {
                        object loadedObject = new XmlSerializer(ReturnType).Deserialize(stream);
                        if (loadedObject != null)
                        {
                            returnObject = loadedObject;
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // An empty file holds no object, so the placeholder stays.
                    }
                    finally
                    {
                        stream.Close();
                    }
                }
                // Writes the result back under the same file name.
                Save(fileName, ReturnType, returnObject);
            }
            else
            {
                try
                {
                    object loadedObject = new XmlSerializer(ReturnType).Deserialize(stream);
                    if (loadedObject != null)
                    {
                        returnObject = loadedObject;
                    }
                }
                finally
                {
                    stream.Close();
                }
            }
            return returnObject;
        }

        public static object Save(string fileName, Type ReturnType, object contents)
        {
            FileStream stream = FileHelper.SaveGameContentFile(fileName);
            // Serialization errors are caught and only their inner exception is printed. The
            // stream is still closed, and contents is returned either way.
            try
            {
                XmlSerializer x = new XmlSerializer(ReturnType);
                x.Serialize(stream, contents);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.InnerException);
            }
            stream.Close();
            return contents;
        }

        private static void GetDevice(IAsyncResult result)
        {
            // Finishes the asynchronous device selector and goes straight on to create the save
            // file.
            device = Guide.EndShowStorageDeviceSelector(result);
            DoCreate(device);
        }

        private static void DoCreate(StorageDevice device)
        {
            StorageContainer container = device.OpenContainer("StorageDemo");
            string filename = Path.Combine(container.Path, "Glasshouse.sav");

            // An existing save is left untouched; only an absent one is created, empty.
            if (!File.Exists(filename))
            {
                // Create the file.
                FileStream stream = File.Create(filename);
                stream.Close();
            }

            // Dispose of the container.
            container.Dispose();
        }
    }
}
