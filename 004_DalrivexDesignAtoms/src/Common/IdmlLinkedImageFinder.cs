/*
 * Resolves images linked from an IDML document by looking them up in template storage, relative to
 * the template's folder. The constructor hooks the reader's ResolveStream event, so lookups happen
 * while the reader loads links. A link that is not found leaves the event's stream as it was.
 */
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Convert.TemplateStorage;
using Dalrivex.DesignAtoms.Convert.Unit;
using Dalrivex.GraphicsMill.Codecs.Idml;

namespace Dalrivex.DesignAtoms.Common
{
    public class IdmlLinkedImageFinder
    {
        private readonly ITemplateStorage _templateStorage;

        public IdmlLinkedImageFinder(IdmlReader reader, ITemplateStorage templateStorage, TemplateImage templateImage)
        {
            _templateStorage = templateStorage;
            TemplateImage = templateImage;
            reader.ResolveStream += (sender, args) =>
            {
                var linkedStream = FindLinkedImage(args.FileName);

                if (linkedStream != null)
                    args.Stream = linkedStream;
            };
        }

        public TemplateImage TemplateImage { get; }
        
        public Stream FindLinkedImage(string linkedImagePath)
        {
            var templateFolder = NormPath(Path.GetDirectoryName(TemplateImage.Name));
            var normLinkedImagePath = NormPath(linkedImagePath);
            var linkedImageFileName = NormPath(Path.GetFileName(normLinkedImagePath));
            var rootPath = NormPath(Path.GetPathRoot(normLinkedImagePath));

            var linkedStream = GetLinkedImage(templateFolder, linkedImageFileName); // [templateName].Folder/[LinkedImageFileName]
            if (linkedStream != null)
                return linkedStream;

            // Drops the root and splits on backslashes. For 'C:/work/img/a.png' this gives work,
            // img, a.png, and the loop below tries 'img\a.png' and then 'work\img\a.png'.
            var pathParts = (string.IsNullOrEmpty(rootPath) ? normLinkedImagePath : normLinkedImagePath.Substring(rootPath.Length)).Split('\\');
            
            // Stops at i = 1 so the whole remaining path is the last suffix tried; the bare file
            // name was already tried above.
            for (var i = pathParts.Length - 1; i >= 1; i--)
            {
                // [templateName].Folder/[subPath]/[LinkedImageFileName]
                var counter = i - 1;
                var length = pathParts.Length - counter;

                var subPath = string.Join("\\", pathParts.Skip(counter).Take(length));

                linkedStream = GetLinkedImage(templateFolder, subPath);
                if (linkedStream != null)
                    return linkedStream;
            }

            // [templateName].Folder/Links/[LinkedImageFileName]
            var linksFolder = Path.Combine(templateFolder, "Links");
            // Last fallback; returns null when the file is absent here too.
            return GetLinkedImage(linksFolder, linkedImageFileName);
        }

        private Stream GetLinkedImage(string folder, string name)
        {
            var path = Path.Combine(folder, name);

            if (!_templateStorage.IsExists(TemplateImage.Type, path))
                return null;

            return _templateStorage.GetStream(TemplateImage.Type, path);
        }

        /// <summary>
        /// Only forward slashes are converted, so every path is compared in backslash form.
        /// </summary>
        private static string NormPath(string source)
        {
            return source.Replace("/", "\\");
        }
    }
}
