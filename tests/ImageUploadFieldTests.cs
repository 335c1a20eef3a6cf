/*
 * Exercises the image upload field's upload action, driver and settings events against the stub
 * framework, and xUnit builds a new instance for each test, so each test gets its own temporary
 * media folder that Dispose removes. Uploads go through Post, which puts fake files in a static
 * array that the fake request's file collection reads, then calls the controller and returns a
 * reader for the answer's properties. Editor updates take form values through Updater, a
 * ContentController whose value provider is parsed from a query string with a prefix on each key.
 * Settings are read back with SettingsDictionary.GetModel, which binds keys named after the
 * settings type.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Xml.Linq;
using Dorrivik.ImageUploadField.Controllers;
using Dorrivik.ImageUploadField.Drivers;
using Dorrivik.ImageUploadField.Settings;
using Orchard.ContentManagement;
using Orchard.ContentManagement.Handlers;
using Orchard.ContentManagement.MetaData.Builders;
using Orchard.FileSystems.Media;
using Orchard.UI.Resources;
using Orchard.Web;
using Xunit;
using Field = Dorrivik.ImageUploadField.Fields.ImageUploadField;

public class ImageUploadFieldTests : IDisposable {
    /// <summary>
    /// A fresh GUID per instance keeps tests from sharing files, and since GetTempPath ends in a
    /// separator, the GUID names a folder directly under the temp path.
    /// </summary>
    private readonly string _media = Path.GetTempPath() + Guid.NewGuid();
    private readonly ContentPart _part = ContentController.Part;
    private readonly Field _field = ContentController.NewField();
    /// <summary>
    /// Both properties build a new object on each read, all rooted at _media with the public path
    /// /Media/.
    /// </summary>
    private IStorageProvider Storage => new FileSystemStorageProvider(_media, "/Media/");
    private ImageUploadFieldDriver Driver => new ImageUploadFieldDriver(null, Storage, null);

    public void Dispose() { if (Directory.Exists(_media)) Directory.Delete(_media, true); }

    /// <summary>
    /// Prefixes the first key and each key after an ampersand: Updater("Article.Picture.",
    /// "ImageUrl=&amp;FileName=a.png") parses
    /// "Article.Picture.ImageUrl=&amp;Article.Picture.FileName=a.png".
    /// </summary>
    private static ContentController Updater(string prefix, string form) => new ContentController { ControllerContext = new ControllerContext(),
        ValueProvider = new NameValueCollectionValueProvider(HttpUtility.ParseQueryString(prefix + form.Replace("&", "&" + prefix)), null) };

    /// <summary>
    /// Static because Files is built anew on every Request.Files read and has no other way to reach
    /// the files of the current Post.
    /// </summary>
    private static HttpPostedFileBase[] _posted;

    private Func<string, object> Post(string folder, params HttpPostedFileBase[] files) {
        _posted = files;
        var controller = new HomeController(null, Storage, null, null, null);
        controller.ControllerContext = new ControllerContext(new Context(), new RouteData(), controller);
        var data = controller.AsyncUpload(600, 600, folder).Data;
        // Reads a property of the answer by reflection and gives null where the answer has no such
        // property, so an error check passes only when the action set one.
        return name => data.GetType().GetProperty(name)?.GetValue(data);
    }

    [Fact]
    public void UploadSavesTheFile() {
        var route = (Route)new Dorrivik.ImageUploadField.Routes().GetRoutes().Single().Route;
        Assert.Equal(("async-upload", "Home", "AsyncUpload"), (route.Url, route.Defaults["controller"], route.Defaults["action"]));
        var answer = Post("Images", new Png());
        var name = (string)answer("fileName");
        // Thirty-six hex digits and dashes is a GUID in its default format, followed by an
        // underscore and the posted file name.
        Assert.Matches("^[0-9a-f-]{36}_a.png$", name);
        // imagePath is the storage's public URL, "/Media/" plus folder and name, while imageUrl is
        // the same path relative to the media root.
        Assert.Equal(("/Media/Images/" + name, "/Images/" + name), (answer("imagePath"), answer("imageUrl")));
        // Two bytes, the length of Png's stream.
        Assert.Equal(2, new FileInfo(Path.Combine(_media, "Images", name)).Length);
    }

    [Fact]
    public void UploadRefusesBadFolderTypeOrNoFile() {
        Assert.True(typeof(HomeController).GetMethod("AsyncUpload").IsDefined(typeof(ValidateAntiForgeryTokenAttribute), false));
        // A parent segment, an .html name and a post with no file each give an error.
        Assert.NotNull(Post("Images/..", new Png())("error"));
        Assert.NotNull(Post("Images", new Png { Name = "a.html" })("error"));
        Assert.NotNull(Post("Images")("error"));
        // None of the three refused posts creates even the media root.
        Assert.False(Directory.Exists(_media));
    }

    [Fact]
    public void Editor() {
        _field.ImageUrl = "/Images/a.png";
        var model = Driver.BuildEditor(_part, _field).Build().Model;
        // The editor model carries the stored URL and the public path derived from it, and with an
        // empty URL that path is null rather than a bare media prefix.
        Assert.Equal(("/Images/a.png", "/Media/Images/a.png"), ((string)model.ImageUrl, (string)model.ImagePath));
        _field.ImageUrl = "";
        Assert.Null(Driver.BuildEditor(_part, _field).Build().Model.ImagePath);
    }

    [Fact]
    public void SaveUnlessRequiredAndMissing() {
        // Form keys sit under the part name, then the field name: Article.Picture.
        Driver.UpdateEditor(_part, _field, Updater("Article.Picture.", "ImageUrl=/Images/a.png&FileName=a.png"));
        Assert.Equal(("/Images/a.png", "a.png"), (_field.ImageUrl, _field.FileName));
        // GetModel binds keys named after the settings type, so this key turns Required on.
        _field.PartFieldDefinition.Settings["ImageUploadFieldSettings.Required"] = "True";
        var updater = Updater("Article.Picture.", "ImageUrl=");
        Driver.UpdateEditor(_part, _field, updater);
        Assert.Equal("Picture is required", updater.ModelState["Article.Picture"].Errors.Single().ErrorMessage);
        // The rejected update leaves the earlier value in place.
        Assert.Equal("/Images/a.png", _field.ImageUrl);
    }

    [Fact]
    public void Display() {
        _field.ImageUrl = "/Images/a.png";
        var shape = Driver.BuildDisplay(_part, _field).Build();
        Assert.Equal(("/Media/Images/a.png", "Picture"), ((string)shape.ImagePath, (string)shape.ImageTitle));
        _field.ImageUrl = "";
        Assert.Null(Driver.BuildDisplay(_part, _field).Build().ImagePath);
    }

    [Fact]
    public void ExportThenImport() {
        _field.ImageUrl = "/Images/a.png";
        var export = new ExportContentContext(new XElement("Article"));
        Driver.Export(_part, _field, export);
        var imported = new Field { Name = "Picture" };
        // Export writes into the Article element and import reads that same element into a field
        // with only its Name set.
        Driver.Import(_part, imported, new ImportContentContext(export.Data));
        Assert.Equal("/Images/a.png", imported.ImageUrl);
    }

    [Fact]
    public void SettingsAreStoredAndReadBackForThisFieldTypeOnly() {
        var definition = _field.PartFieldDefinition;
        var events = new ImageUploadFieldEditorEvents();
        var s = definition.Settings.GetModel<ImageUploadFieldSettings>();
        // An empty settings dictionary binds to the type's defaults, a 600 width and the Images
        // folder.
        Assert.Equal((600, "Images"), (s.InitialUploadWidth, s.Folder));
        // Keys use the property names as they stand, FixedResizeHeigth and AllowedExtentions
        // included, or binding would skip them.
        var updater = Updater("ImageUploadFieldSettings.", "InitialUploadWidth=3&InitialUploadHeight=2&FixedResizeWidth=5" +
            "&FixedResizeHeigth=4&AllowedExtentions=.png&Folder=Pics&Hint=Pick&Required=true");
        Assert.Single(events.PartFieldEditorUpdate(new ContentPartFieldDefinitionBuilder(definition), updater));
        s = definition.Settings.GetModel<ImageUploadFieldSettings>();
        Assert.Equal((3, 2, 5, 4, ".png", "Pics", "Pick", true),
            (s.InitialUploadWidth, s.InitialUploadHeight, s.FixedResizeWidth, s.FixedResizeHeigth, s.AllowedExtentions, s.Folder, s.Hint, s.Required));
        // Under another field type both events give nothing; the update gets a null updater, so
        // this passes only if the updater goes unused for other types.
        definition.FieldDefinition.Name = "TextField";
        Assert.Empty(events.PartFieldEditor(definition).Concat(events.PartFieldEditorUpdate(new ContentPartFieldDefinitionBuilder(definition), null)));
    }

    [Fact]
    public void EditorScriptsResolve() {
        // Four levels up from the test output directory is taken as the folder that holds src.
        var module = AppDomain.CurrentDomain.BaseDirectory + "/../../../../src/";
        var builder = new ResourceManifestBuilder(module);
        new Dorrivik.ImageUploadField.ResourceManifest().BuildManifests(builder);
        // Each quoted name passed to Require in the editor view must resolve to an existing file
        // at BasePath plus "Scripts/" plus its URL.
        foreach (Match m in Regex.Matches(File.ReadAllText(module + "Views/EditorTemplates/Fields/ImageUpload.cshtml"), "Require\\(\"(.+?)\""))
            Assert.True(File.Exists(builder.Resolve("Script", m.Groups[1].Value)), m.Value);
    }

    /// <summary>
    /// The fakes override only what the upload reads: the request, its files by index, and a posted
    /// file's name, stream and length; Png gives a fresh two-byte stream on each read.
    /// </summary>
    private class Context : HttpContextBase {
        public override HttpRequestBase Request => new Request();
    }

    private class Request : HttpRequestBase {
        public override HttpFileCollectionBase Files => new Files();
    }

    private class Files : HttpFileCollectionBase {
        public override HttpPostedFileBase this[int index] => _posted[index];
    }

    private class Png : HttpPostedFileBase {
        public string Name = "a.png";
        public override string FileName => Name;
        public override Stream InputStream => new MemoryStream(new byte[] { 1, 2 });
        public override int ContentLength => 2;
    }
}
