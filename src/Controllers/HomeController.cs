/*
 * Accepts one image posted by the browser, checks its extension and target folder, stores it under
 * a unique name through the storage provider and answers with JSON. Any exception along the way is
 * logged and returned as an "error" property in the JSON, not as an HTTP failure, so the calling
 * script has to check for that property.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Orchard;
using Orchard.ContentManagement;
using Orchard.DisplayManagement;
using Orchard.FileSystems.Media;
using Orchard.Localization;
using Orchard.Logging;
using Orchard.MediaLibrary.Models;
using Orchard.MediaLibrary.Services;
using Orchard.Themes;

namespace Dorrivik.ImageUploadField.Controllers
{
    [Themed]
    public class HomeController : Controller
    {
        private readonly IStorageProvider _storageProvider;
        private readonly IMediaLibraryService _mediaLibraryService;
        private readonly IContentManager _contentManager;
        private readonly dynamic _shapeFactory;
        
        
        public HomeController(IOrchardServices services, IStorageProvider storageProvider, 
            IShapeFactory shapeFactory, IMediaLibraryService mediaLibraryService, IContentManager contentManager)
        {
            Services = services;
            _storageProvider = storageProvider;
            _shapeFactory = shapeFactory;
            _mediaLibraryService = mediaLibraryService;
            _contentManager = contentManager;
            T = NullLocalizer.Instance;
            Logger = NullLogger.Instance;
        }

        public Localizer T { get; set; }
        public ILogger Logger { get; set; }
        public IOrchardServices Services { get; set; }
        
        [HttpPost, ValidateAntiForgeryToken]
        public JsonResult AsyncUpload(int initialUploadHeight, int initialUploadWidth, string folder)
        {
            try
            {
                // Only the first posted file is read; any further files in the same request are
                // ignored.
                var input = Request.Files[0];
                // An empty upload is thrown here so that the catch block turns it into the JSON
                // error "input file was null".
                if (input == null || input.ContentLength <= 0) throw new NullReferenceException("input file was null");
                // The extension is lowercased first, so "PHOTO.JPG" passes, while a name with no
                // extension yields an empty string and is rejected.
                if (!new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }.Contains(Path.GetExtension(input.FileName).ToLowerInvariant())) throw new ArgumentException("Invalid file type", "file");
                if (!IsWithinStorage(folder))
                {
                    throw new ArgumentException("Invalid folder", "folder");
                }
                // The Guid prefix keeps names distinct, so "cat.png" becomes "<guid>_cat.png";
                // Path.GetFileName drops any client-side directory part of the posted name.
                var fileName = string.Format("{0}_{1}", Guid.NewGuid().ToString(), Path.GetFileName(input.FileName));
                // The target folder is created on the first upload into it.
                if (!_storageProvider.FolderExists(folder))
                {
                    _storageProvider.CreateFolder(folder);
                }
                var fullFilePath = _storageProvider.Combine(folder, fileName);
                if (_storageProvider.FileExists(fullFilePath))
                {
                    throw new SystemException(
                        "A file with that name already exists on the server, please rename that file");
                }
                _storageProvider.SaveStream(fullFilePath, input.InputStream);
                var imagePath = _storageProvider.GetPublicUrl(fullFilePath);

                // imageUrl is built from the raw folder, so folder "uploads" gives
                // "/uploads/<guid>_cat.png", while imagePath is whatever public URL the storage
                // provider reports.
                return Json(new
                {
                    fileName = fileName,
                    imagePath = imagePath,
                    imageUrl = string.Format("/{0}/{1}", folder, fileName)
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex, ex.Message);
                return Json(new { error = ex.Message });
            }
        }

        /// <summary>
        /// A null or empty path counts as the storage root. A colon anywhere fails the check. The
        /// path is split on both slash kinds, and any segment that is ".." after trimming fails it,
        /// so "a/ .. /b" returns false while "a/..b" returns true.
        /// </summary>
        private static bool IsWithinStorage(string path)
        {
            if (string.IsNullOrEmpty(path)) return true;
            if (path.IndexOf(':') >= 0) return false;
            return !path.Split('/', '\\').Any(segment => segment.Trim() == "..");
        }
    }
}
