/*
 * Registers the module's script and style files under names, so that views can request them by
 * name instead of by file path.
 */
using Orchard;
using Orchard.UI.Resources;

namespace Dorrivik.ImageUploadField
{
    public class ResourceManifest : IResourceManifestProvider, ISingletonDependency
    {
        public void BuildManifests(ResourceManifestBuilder builder)
        {
            var manifest = builder.Add();
            manifest.DefineScript("file_swf_upload").SetUrl("fileSwfupload.js");
            manifest.DefineScript("file_Async_upload").SetUrl("fileJqueryAsyncUpload-0.1.01.js");
            manifest.DefineScript("jquery_jcrop").SetUrl("jquery.Jcrop.min.js");
            manifest.DefineScript("crop_preview").SetUrl("crop_preview.js");
            manifest.DefineScript("jcrop").SetUrl("Jcrop.js");
            manifest.DefineScript("jquery").SetUrl("jquery.min.js");
            // "jcrop" is also a script name above; scripts and styles are registered separately,
            // so the two entries do not collide.
            manifest.DefineStyle("jcrop").SetUrl("jquery.Jcrop.css");
        }
    }
}
