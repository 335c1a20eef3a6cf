/*
 * Keeps an uploaded image's data in the field's storage: an unnamed main value plus the named
 * entries "FileName", "Alt" and "UniqueId". Each setter stores null as an empty string. UniqueId
 * is kept as text and parsed back when read.
 */
using System;
using Orchard.ContentManagement;
using Orchard.ContentManagement.FieldStorage;
using Orchard.Environment.Extensions;

namespace Dorrivik.ImageUploadField.Fields
{
    [OrchardFeature("ImageUploadField")]
    public class ImageUploadField : ContentField
    {
        public string ImageUrl
        {
            get { return Storage.Get<string>(); }
            set { Storage.Set(value ?? string.Empty); }
        }

        public string FileName
        {
            get { return Storage.Get<string>("FileName"); }
            set { Storage.Set("FileName", value ?? string.Empty); }
        }

        public string Alt
        {
            get { return Storage.Get<string>("Alt"); }
            set { Storage.Set("Alt", value ?? string.Empty); }
        }
    
        public Guid? UniqueId
        {
            get
            {
                var uniqueId = Storage.Get<string>("UniqueId");
                Guid guid;
                // An empty or malformed stored string fails to parse and reads as null, so setting
                // null round-trips to null.
                if (Guid.TryParse(uniqueId, out guid))
                {
                    return guid;
                }

                return null;
            }
            set { Storage.Set("UniqueId", !value.HasValue ? string.Empty : value.ToString()); }
        }
    }
}
