/*
 * Declares fixed metadata key strings, a chaining builder of typed PDF/VT dictionary entries, and
 * plain option holders for output intents and PDF/VT documents. It also declares an SVG image
 * writer whose compression and quality are checked by both its setters and its settings-driven
 * setup, and the disposal base for drawing items that own a native block, plus a collection bound
 * to a graphics container. The key strings and option holders carry no logic. Validation and
 * release of native memory live in the writer and the item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Security;
using NativeLayouts;
namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Holds only static key strings, each equal to its field name prefixed with "CIP4_"; as static
    /// readonly rather than const fields, callers read them at run time instead of having the text
    /// copied in when they are compiled.
    /// </summary>
    public sealed class CIP4
    {
       
        public CIP4() { }

        public static readonly string Root = "CIP4_Root";
        public static readonly string Metadata = "CIP4_Metadata";
        public static readonly string Summary = "CIP4_Summary";
        public static readonly string Production = "CIP4_Production";
        public static readonly string Recipient = "CIP4_Recipient";
        public static readonly string Sender = "CIP4_Sender";
        public static readonly string Uniform = "CIP4_Uniform";
        public static readonly string Conformance = "CIP4_Conformance";

        public static readonly string Creator = "CIP4_Creator";
        public static readonly string JobID = "CIP4_JobID";
        public static readonly string ModificationDate = "CIP4_ModificationDate";
        public static readonly string PageCount = "CIP4_PageCount";
        public static readonly string RecipientCount = "CIP4_RecipientCount";
        public static readonly string UniformRecipientStructure = "CIP4_UniformRecipientStructure";

        public static readonly string Color = "CIP4_Color";
        public static readonly string Orientation = "CIP4_Orientation";
        public static readonly string Size = "CIP4_Size";
        public static readonly string CopyCount = "CIP4_CopyCount";
        public static readonly string Part = "CIP4_Part";
        public static readonly string ProductType = "CIP4_ProductType";
        public static readonly string UniqueID = "CIP4_UniqueID";

        public static readonly string Contact = "CIP4_Contact";
        public static readonly string Person = "CIP4_Person";
        public static readonly string Address = "CIP4_Address";
        public static readonly string FirstName = "CIP4_FirstName";
        public static readonly string LastName = "CIP4_LastName";
        public static readonly string Department = "CIP4_Department";
        public static readonly string Organization = "CIP4_Organization";
        public static readonly string Phone = "CIP4_Phone";
        public static readonly string EMail = "CIP4_EMail";
        public static readonly string URI = "CIP4_URI";
        public static readonly string City = "CIP4_City";
        public static readonly string CivicNumber = "CIP4_CivicNumber";
        public static readonly string Country = "CIP4_Country";
        public static readonly string PostalCode = "CIP4_PostalCode";
        public static readonly string Region = "CIP4_Region";
        public static readonly string StreetName = "CIP4_StreetName";
    }
}

namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Collects typed entries under string keys; every Add method returns the same instance so
    /// calls can be chained, and a nested dictionary can be placed under a key to build a tree.
    /// </summary>
    public sealed class PdfVtDictionary
    {
        /// <summary>
        /// Keys are unique: storing under an existing key replaces its entry, even when the new
        /// value has another type.
        /// </summary>
        private Dictionary<string, PdfVtEntry> _entries;
        public PdfVtDictionary()
        {
            _entries = new Dictionary<string, PdfVtEntry>();
        }

        public PdfVtDictionary AddString(string key, string value)
        {
            // The indexer is used rather than Dictionary.Add, so a repeated key overwrites instead
            // of throwing; a null key still throws ArgumentNullException from the dictionary.
            _entries[key] = new PdfVtEntry(PdfVtValueType.String, value);
            GC.KeepAlive(this);
            return this;
        }

        public PdfVtDictionary AddName(string key, string value)
        {
            _entries[key] = new PdfVtEntry(PdfVtValueType.Name, value);
            GC.KeepAlive(this);
            return this;
        }

        public PdfVtDictionary AddInteger(string key, int value)
        {
            _entries[key] = new PdfVtEntry(PdfVtValueType.Int, value);
            GC.KeepAlive(this);
            return this;
        }

        /// <summary>
        /// MarshalAs U1 marks the bool as a one-byte value for interop.
        /// </summary>
        public PdfVtDictionary AddBoolean(string key, [MarshalAs(UnmanagedType.U1)] bool value)
        {
            _entries[key] = new PdfVtEntry(PdfVtValueType.Boolean, value);
            GC.KeepAlive(this);
            return this;
        }

        public PdfVtDictionary AddDictionary(string key, PdfVtDictionary dict)
        {
            _entries[key] = new PdfVtEntry(PdfVtValueType.Dictionary, dict);
            GC.KeepAlive(this);
            return this;
        }
    }
}

namespace Dalrivex.GraphicsMill.Codecs
{
    
    /// <summary>
    /// Plain holder of output-intent values; no property is checked, so any of them may be null.
    /// </summary>
    public class OutputIntent
    {
        private ColorProfile _profile;
        public ColorProfile Profile
        {
            get { return _profile; }
            set { _profile = value; }
        }

        private string _outputConditionId;
        public string OutputConditionId
        {
            get { return _outputConditionId; }
            set { _outputConditionId = value; }
        }

        private string _outputCondition;
        public string OutputCondition
        {
            get { return _outputCondition; }
            set { _outputCondition = value; }
        }

        private string _registry;
        public string Registry
        {
            get { return _registry; }
            set { _registry = value; }
        }

        private string _info;
        public string Info
        {
            get { return _info; }
            set { _info = value; }
        }

    }
}

namespace Dalrivex.GraphicsMill.Codecs
{
    
    /// <summary>
    /// Plain holder of PDF/VT options; DPartMetadata takes a dictionary built with the chaining Add
    /// methods.
    /// </summary>
    public class PdfVtOptions
    {
        private PdfVtDictionary _dPartMetadata;
        public PdfVtDictionary DPartMetadata
        {
            get { return _dPartMetadata; }
            set { _dPartMetadata = value; }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
    }
}

namespace Dalrivex.GraphicsMill.Codecs
{
    
    public sealed class SvgWriter : ImageWriter
    {
        /// <summary>
        /// Compression is limited to Jpeg or Zip and quality to 0 through 100 by the setters and by
        /// Setup.
        /// </summary>
        private int _quality;
        private CompressionType _compression;
        private readonly int _width;
        private readonly int _height;

        /// <summary>Creates a writer of an SVG document of the size in pixels to a stream; the document is encoded by the engine.</summary>
        public SvgWriter(Stream stream, int width, int height)
            : base("SvgWriter", "SVG", stream)
        {
            // Width and height are stored as given, with no range check.
            _width = width;
            _height = height;
            // Defaults are Zip compression at quality 90.
            SetDefaultParameters();
        }

        /// <summary>
        /// Settings of any format other than Svg leave compression and quality as they were.
        /// </summary>
        internal sealed override void Setup(WriterSettings settings)
        {
            if (settings.Format == FileFormat.Svg)
            {
                // The format check above is what makes this cast valid; svg-format settings are
                // assumed to be SvgSettings.
                SvgSettings svgSettings = (SvgSettings)settings;
                CompressionType newCompression = svgSettings.Compression;
                // The compression is validated first, and then the quality from the same settings.
                switch (newCompression)
                {
                    case CompressionType.Jpeg:
                    case CompressionType.Zip:
                        _compression = newCompression;

                        int newQuality= svgSettings.Quality;
                        // Casting to uint folds both bounds into one test: a negative quality such
                        // as -1 becomes 4294967295, so anything below 0 or above 100 fails.
                        if (((uint)newQuality) > 100)
                            throw new ArgumentOutOfRangeException("Quality");

                        _quality = newQuality;
                        break;

                    default:
                        // Any compression other than Jpeg or Zip is rejected.
                        throw new ArgumentException("Compression");
                }
            }

            GC.KeepAlive(this);
        }

        public Dalrivex.GraphicsMill.AdvancedDrawing.Graphics GetGraphics()
        {
            // Each call builds a new Graphics over this writer.
            return new Dalrivex.GraphicsMill.AdvancedDrawing.Graphics(this);
        }

        
        public int Quality
        {
            get
            {
                return _quality;
            }
            set
            {
                // Same unsigned range test as in Setup, so valid values are 0 through 100
                // inclusive.
                if (((uint)value) > 100)
                    throw new ArgumentOutOfRangeException("Quality");

                _quality = value;
            }
        }

        
        public CompressionType Compression
        {
            get
            {
                return _compression;
            }
            set
            {
                // Only Jpeg and Zip are accepted, matching the rule in Setup.
                switch (value)
                {
                    case CompressionType.Jpeg:
                    case CompressionType.Zip:
                        _compression = value;
                        break;

                    default:
                        throw new ArgumentException("Compression");
                }
            }
        }

        private void SetDefaultParameters()
        {
            _compression = CompressionType.Zip;
            _quality = 90;
        }
    }
}

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>
    /// Owns a pointer to a native item block; disposing destroys and frees that block once and
    /// clears the pointer.
    /// </summary>
    public abstract class Item : IDisposable
    {
        private Path _clippingPath;
        private Layer _layer;
        private SoftMask _softMask;
        /// <summary>
        /// Null means no native block is held, either never set or already released.
        /// </summary>
        private unsafe protected NativeItemHandle* _pIfwItem;

        
        public Layer Layer
        {
            get { return _layer; }
        }


        /// <summary>Writes pending changes of the item to its engine block; a managed item has none.</summary>
        internal virtual void Flush()
        {
        }

        private void _dispose()
        {
            _release();
            GC.KeepAlive(this);
        }

        private unsafe void _release()
        {
            // Copied to a local so the null test and both native calls use the same pointer value.
            NativeItemHandle* pIfwItem = _pIfwItem;
            if (pIfwItem != null)
            {
                NativeItemHandle* pMqItem = pIfwItem;
                // The native item is passed to Module1.DestroyItemHandle before its 16-byte block is handed to
                // Module1.delete, so DestroyItemHandle runs while the block is still allocated.
                Module1.DestroyItemHandle(pMqItem);
                // The size 16 matches the block size given to the delete call.
                Module1.delete((void*)pMqItem, 16UL);
            }
            // Clearing the pointer turns a second Dispose into a no-op instead of a second free of
            // the same block.
            _pIfwItem = null;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // With disposing true, release goes through _dispose, which keeps this object
            // reachable until release ends; with false, the block is released directly.
            if (disposing)
            {
                _dispose();
                return;
            }

            _release();
        }
        public void Dispose()
        {
            Dispose(true);
            // The native block is already freed, so finalization is suppressed.
            GC.SuppressFinalize(this);
            // Keeps the item reachable until Dispose has fully returned.
            GC.KeepAlive(this);
        }
    }
}
namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>
    /// Collection of items tied to one graphics container; DefaultMember names the indexer "Item".
    /// </summary>
    [DefaultMember("Item")]
    public sealed class ContainerItemCollection : Collection<Item>
    {
        private GraphicsContainer _container;
        /// <summary>
        /// Starts as true; no code in this class reads or changes it.
        /// </summary>
        private bool _enableSync = true;

        internal ContainerItemCollection(GraphicsContainer container)
        {
            if (container == null)
            {
                // A null container is rejected, although the exception names the parameter
                // "graphics".
                throw new ArgumentNullException("graphics");
            }
            _container = container;
        }
    }
}
