/*
 * Builds in-memory design products, each wrapped in an SpState, for test scenarios out of
 * surfaces, print areas, named containers and items. TestResourcesPath is resolved once, when the
 * type is first used, and every builder that loads a file combines a resource name with it. Most
 * single-item scenarios go through CreateSingleItemProduct, a 400x400 surface that moves the item
 * by (100, 100). Shifted scenarios go through GetShiftedPrintAreaProduct, a 1000x1000 surface with
 * an offset 800x800 print area. Builders that read images take the caller's file cache, item
 * handler factory or image loader. The converter-based builders fall back to the global Injector
 * when no converter is passed.
 */
using System.Diagnostics.CodeAnalysis;

namespace Dalrivex.DesignEditor.Code.StateManagement
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Web.Hosting;
    using Autofac;
    using DesignAtoms.Canvas;
    using DesignAtoms.Canvas.Collection;
    using DesignAtoms.Canvas.Common;
    using DesignAtoms.Canvas.ItemHandlers;
    using static DesignAtoms.Canvas.ImageLoader;
    using DesignAtoms.Configuration;
    using DesignAtoms.Convert;
	using DesignAtoms.Model;
	using DesignAtoms.Model.Items;
    using DesignAtoms.Model.Math;
    using DesignAtoms.Storage.FileCache;
	using GraphicsMill;
	using Dalrivex.DesignEditor.Code.Model;
	using Path = DesignAtoms.Model.Math.Path;
	using PointF = System.Drawing.PointF;
	using RgbColor = DesignAtoms.Model.Color.RgbColor;
	using RgbColors = DesignAtoms.Model.Color.RgbColors;

	public static class TestStates
	{
		/// <summary>
		/// Tried in order: the CC_TESTRESOURCES_PATH environment variable, then the web root, then
		/// a folder relative to the running assembly. CombineWithWebAppPath returns null when
		/// MapPath gives null, so ?? moves on to the last step, which always yields a path. The
		/// field is public, static and not readonly, so assigning it changes where every later
		/// builder looks.
		/// </summary>
		public static string TestResourcesPath = Environment.GetEnvironmentVariable("CC_TESTRESOURCES_PATH")
			?? CombineWithWebAppPath(@"..\TestResources")
			?? CombineWithExecutionAssemblyPath(@"..\..\..\TestResources");

		public static string CombineWithExecutionAssemblyPath(string addititionalPath)
		{
			// CodeBase is a file URI, so the directory part goes through Uri.LocalPath to become a
			// local path. DirectoryInfo.FullName then collapses the ".." segments. For example,
			// "..\..\..\TestResources" climbs three levels above the assembly's folder.
			return new DirectoryInfo(System.IO.Path.Combine(new Uri(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase)).LocalPath, addititionalPath)).FullName;
		}

		/// <summary>
		/// Returns null instead of throwing when MapPath("~") yields null, so the TestResourcesPath
		/// chain can fall back to the assembly-relative path.
		/// </summary>
		private static string CombineWithWebAppPath(string addititionalPath)
		{
            var webPath = HostingEnvironment.MapPath("~");
            return webPath == null ? null : new DirectoryInfo(System.IO.Path.Combine(webPath, addititionalPath)).FullName;
        }

        /// <summary>
        /// The product has a null id and, unless a name is given, the name item.Type + "_Product".
        /// It has one 400x400 surface whose print area covers the whole surface, and one main
        /// container. The passed item itself is changed, not copied: it is moved and then added to
        /// the container.
        /// </summary>
        private static SpState CreateSingleItemProduct(DesignAtoms.Model.Items.Item item, string name = null)
        {
            var product = new Product(null, name ?? item.Type + "_Product");
            var surface = new Surface(400, 400);
            product.Surfaces.Add(surface);
            var printarea = new PrintArea(new RectangleF(0, 0, surface.Width, surface.Height));
            surface.PrintAreas.Add(printarea);
            var container = new SurfaceContainer
            {
                Name = Const.MainContainerName,
            };
            surface.Containers.Add(container);

            // Moves the item 100 right and 100 down. An item built at (0, 0) therefore ends at
            // (100, 100) inside the 400x400 surface.
            item.Transform.Translate(100, 100);
            (item as PlaceholderItem)?.UpdateFramesAndContent(contentItem =>
            {
                // A placeholder's content carries its own transform, so it is moved by the same
                // (100, 100) to keep it aligned with the frame. For non-placeholder items the
                // null-conditional call is skipped.
                contentItem.Transform.Translate(100, 100);
            });


            container.Items.Add(item);

            return new SpState{ Product = product};
        }


        /// <summary>
        /// Builds a 1000x1000 surface whose single 800x800 print area starts at (shiftX, shiftY)
        /// and holds one default SafetyLine. When isRegion is true, the main container is limited
        /// to a fixed region of (100, 100, 600, 600), whatever the shift. Unlike
        /// CreateSingleItemProduct, the items are added where they are, without any move.
        /// </summary>
        public static SpState GetShiftedPrintAreaProduct(float shiftX = 100, float shiftY = 100, Item[] items = null, string name = null, bool isRegion = true)
		{
			// Only null triggers the default item; an empty array gives a main container with no
			// items.
			if (items == null)
			{
				// Default content is a single 10x10 RectangleItem with an explicit Transform.
				items = new Item[]
				{
					new RectangleItem()
					{
						SourceRectangle = new RectangleF(0, 0, 10, 10),
						Transform = new DesignAtoms.Model.Math.Transform(1, 1, 10, 10, 0)
					}
				};
			}

			if (name == null)
				name = "ShiftedPrintAreaProduct";

			Product product = new Product(null, name, new Collection<Surface>
				{
					new Surface(1000, 1000, null, new Collection<PrintArea>
						{
							new PrintArea(new RectangleF(shiftX, shiftY, 800, 800)) { SafetyLines = { new SafetyLine() } }
						})
					{
						// Both branches hold the same items and name and differ only in the
						// Region. With isRegion false, the container has no region limit.
						Containers = new Collection<SurfaceContainer>
						{
							!isRegion 
								? new SurfaceContainer(items) {Name = Const.MainContainerName} 
								: new SurfaceContainer(items)
								{
									Name = Const.MainContainerName,
									Region = new RectangleF(100, 100, 600, 600)
								}
						}
					}
				});

			SpState sp = new SpState { Product = product };
			return sp;
		}

		/// <summary>
		/// Wraps a single item in an array. It leaves isRegion at its default, so the main
		/// container always gets the (100, 100, 600, 600) region.
		/// </summary>
		public static SpState GetShiftedPrintAreaProduct(float shiftX, float shiftY, Item item, string name)
		{
			return GetShiftedPrintAreaProduct(shiftX, shiftY, new Item[] { item }, name);
		}

		/// <summary>
		/// The file name is resolved against TestResourcesPath. Only the converted Product is
		/// returned, and the rest of the conversion result is dropped.
		/// </summary>
		public static Product GetProductFromTestResources(string filename, ITemplateConverter converter = null)
		{
			if (converter == null)
			{
				// With no converter given, the ITemplateConverter registered in the global
				// Injector container is used.
				converter = Dalrivex.DesignAtoms.Configuration.Injector.Instance.Resolve<ITemplateConverter>();
			}
			return converter.Convert(System.IO.Path.Combine(TestResourcesPath, filename)).Product;
		}

		/// <summary>
		/// Describes one surface through a SurfaceTemplate: the design file comes from
		/// TestResourcesPath and the print area is placed at (shiftX, shiftY). The converter then
		/// builds the product from that template.
		/// </summary>
		public static SpState GetShiftedPrintAreaProductFromResources(string filename, ITemplateConverter converter = null, float shiftX = 100, float shiftY = 100)
		{
			if (converter == null)
			{
				converter = Dalrivex.DesignAtoms.Configuration.Injector.Instance.Resolve<ITemplateConverter>();
			}
			var surfaceTemplate = new SurfaceTemplate
			{
				DesignFilename = System.IO.Path.Combine(TestResourcesPath, filename),
				PrintArea = new PrintAreaTemplate
				{
					Location = new PointF(shiftX, shiftY),
				}
			};
			var product = converter.Convert(new[] { surfaceTemplate }).Product;
			// Adds a zero-margin SafetyLine to the first print area of the first surface. First()
			// throws if the conversion produced no surface or no print area.
			product.Surfaces.First().PrintAreas.First().SafetyLines.Add(new SafetyLine { Margin = (Margin)0f });
			return new SpState { Product = product };
		}

        /// <summary>
        /// The image is registered in the file cache and placed at the origin as 300x300, with
        /// image replacement disabled. The placeholder frame is the content's rectangle, from its
        /// item handler, shrunk by 50 in width and height. For example, 300x300 content gets a
        /// 250x250 frame, so the content overhangs the frame.
        /// </summary>
        public static SpState GetPlaceholderProduct(IFileCache fileCache, IItemHandlerFactory itemHandlerFactory)
        {
            var imageItem = new ImageItem(fileCache.AddFile(System.IO.Path.Combine(TestResourcesPath, "test1.jpg")), new PointF(0, 0), 300, 300)
            {
                ImagePermissions = { AllowChangeImage = false },
                AllowedSubfolder = "test/restricted/folder"
            };

            var contentHandler = itemHandlerFactory.CreateItemHandler(imageItem) as ImageItemHandler;
            var contentRectangle = contentHandler.Rectangle;
            contentRectangle.Width -= 50;
            contentRectangle.Height -= 50;


            var placeholder = new PlaceholderItem()
            {
                Content = imageItem,
                SourcePath = Path.CreateRectanglePath(contentRectangle.ToRectangleF())
            };

            // CreateSingleItemProduct moves both the frame and the content by (100, 100), so the
            // 50-unit overhang is kept.
            return CreateSingleItemProduct(placeholder);
        }

		/// <summary>
		/// Starts from GetPlaceholderProduct and edits its only top-level item in place. The cast
		/// relies on that item being the placeholder.
		/// </summary>
		public static SpState GetPlaceholderWithCoverMode(IFileCache fileCache, IItemHandlerFactory itemHandlerFactory)
		{
			var spState = GetPlaceholderProduct(fileCache, itemHandlerFactory);
			// Group children are excluded, so First() returns the single top-level item that
			// CreateSingleItemProduct added.
			var holder = (PlaceholderItem)spState.Product.GetAllItems(new GetAllItemsOptions { IncludeGroupItemChildren = false}).First();
			// Switches the placeholder to cover mode and enables its corner-arbitrary and edge
			// resize grips.
			holder.IsCoverMode = true;
			holder.ManipulationPermissions.ResizeGrips.CornerArbitrary = true;
			holder.ManipulationPermissions.ResizeGrips.Edge = true;
			return spState;
		}

		/// <summary>
		/// A 200x200 placeholder with no content that uses the Fit resize mode, built through
		/// CreateSingleItemProduct and therefore moved to (100, 100).
		/// </summary>
		public static SpState GetEmptyPlaceholderProduct()
		{
			var sp = CreateSingleItemProduct(new PlaceholderItem
			{
				SourcePath = Path.CreateRectanglePath(0F, 0F, 200F, 200F),
                Name = "Empty placeholder",
                ContentResizeMode = DesignAtoms.Model.Items.PlaceholderItem.ResizeMode.Fit
			}, "EmptyPlaceholderProduct");
			// Overwrites the null id with a fixed GUID string, so every call returns a product
			// with the same Id.
			sp.Product.Id = Guid.Parse("88888888-0000-4444-4444-cccccccccccc").ToString();
			return sp;
		}

		/// <summary>
		/// The image loader sets the stub image's width to 200 before the handler is created. The
		/// handler's rectangle therefore reflects that size, and the placeholder frame is taken
		/// from it unchanged, so frame and content match.
		/// </summary>
		public static SpState GetStubPlaceholderProduct(IFileCache fileCache, IItemHandlerFactory itemHandlerFactory, IImageLoader imageLoader)
		{
			var imageItem = new ImageItem(fileCache.AddFile(System.IO.Path.Combine(TestResourcesPath, "stub.tiff")));
			imageLoader.SetImageItemWidth(imageItem, 200);

			var contentHandler = itemHandlerFactory.CreateItemHandler(imageItem) as ImageItemHandler;

            var sp = CreateSingleItemProduct(new PlaceholderItem()
			{

				Content = imageItem,
				IsStubContent = true,
				SourcePath = Path.CreateRectanglePath(contentHandler.Rectangle.ToRectangleF()),
                Name = "Stub placeholder",
                ContentResizeMode = DesignAtoms.Model.Items.PlaceholderItem.ResizeMode.Fit
			}, "StubPlaceholderProduct");
			// Uses a fixed id of its own, different from the empty-placeholder product's.
			sp.Product.Id = Guid.Parse("88888888-0000-0000-4444-cccccccccccc").ToString();
			return sp;
		}

		/// <summary>
		/// A plain text item whose text contains angle brackets, placed as a single item.
		/// </summary>
		public static SpState GetXmlLikeTextProduct()
		{
			return CreateSingleItemProduct(new PlainTextItem("<ItIsNotXmlTag>", new PointF(0, 0), "Roboto-Regular", 10), "XmlLikeTextProduct");
		}


		/// <summary>
		/// A bounded text item whose text is span markup with an inline style, in a 100x100 box.
		/// </summary>
		public static SpState GetRichTextProduct()
		{
			return CreateSingleItemProduct(new BoundedTextItem("<span><span style=\"bold: true; \">123</span></span>", new RectangleF(0, 0, 100, 100), "Roboto-Regular", 10), "RichTextProduct");
		}

		/// <summary>
		/// The frame is built directly in shifted coordinates. With shift 100, the print area spans
		/// 100..900 and the frame spans 150..750, so it starts 50 inside the print area.
		/// </summary>
		public static SpState GetEmptyPlaceholderShiftedProduct()
		{
			var shiftX = 100;
			var shiftY = 100;

			var placeholder = new PlaceholderItem
			{
				SourcePath = Path.CreateRectanglePath(50 + shiftX, 50 + shiftY, 600, 600),
				Name = "Empty placeholder"
			};
			// isRegion is false, so the main container has no region.
			return GetShiftedPrintAreaProduct(shiftX, shiftY, new[] { placeholder }, "EmptyPlaceholderShiftedProduct", false);
		}

		/// <summary>
		/// The image starts at (50, 50) with width 300 set by the image loader. The placeholder
		/// frame equals the handler's rectangle, so frame and content coincide.
		/// </summary>
		public static SpState GetPlaceholderShiftedProduct(IFileCache fileCache, IItemHandlerFactory itemHandlerFactory, IImageLoader imageLoader)
		{
			var imageItem = new ImageItem(fileCache.AddFile(System.IO.Path.Combine(TestResourcesPath, "test1.jpg")), new PointF(50, 50));
			imageLoader.SetImageItemWidth(imageItem, 300);

			var contentHandler = itemHandlerFactory.CreateItemHandler(imageItem) as ImageItemHandler;

			var placeholder = new PlaceholderItem
			{
				Content = imageItem,
				SourcePath = Path.CreateRectanglePath(contentHandler.Rectangle.ToRectangleF())
			};
			// A zero shift puts the print area at the origin. The overload keeps the main
			// container region at (100, 100, 600, 600), and the items are not moved.
			return GetShiftedPrintAreaProduct(0f, 0f, placeholder, "PlaceholderShiftedProduct");
		}

        /// <summary>
        /// Unlike the placeholder builders, this image is built straight from a FileInfo and does
        /// not go through the file cache. It becomes a single-item product with a fixed id.
        /// </summary>
        public static SpState GetCheckListsProduct(IImageLoader imageLoader)
        {

            var image = new ImageItem(new FileInfo(System.IO.Path.Combine(TestResourcesPath, "test1.jpg")));
            imageLoader.SetImageItemWidth(image, 200);
            var state = CreateSingleItemProduct(image);
            state.Product.Id = Guid.Parse("88888888-4444-4444-4444-cccccccccccc").ToString();

            var surface = state.Product.Surfaces.First();
            // Adds two named, coloured safety lines to the print area next to any it already has.
            surface.PrintAreas.First().SafetyLines.AddRange(new[]
            {
                new SafetyLine("bleed", 0f, RgbColors.FromGdiPlusColor(System.Drawing.Color.Lime), RgbColor.Transparent, 5f, 1f, 5, 20),
                new SafetyLine("new", 0f, RgbColors.FromGdiPlusColor(System.Drawing.Color.Coral), RgbColor.Transparent, 5f, 1f, 20, 5)
            });

            // The background item is an ImageItem with no source, filled WhiteSmoke and inset 20
            // on each side. On the 400x400 surface that gives (20, 20, 360, 360).
            var bgContainer = new SurfaceContainer(new[] { new ImageItem { SourceRectangle = new RectangleF(20, 20, surface.Width - 40, surface.Height - 40), FillColor = RgbColors.FromGdiPlusColor(System.Drawing.Color.WhiteSmoke) } }, true)
            {
                Name = Const.BgContainerName,
            };
            // Inserting at index 0 puts the background container before the main container that
            // CreateSingleItemProduct added.
            surface.Containers.Insert(0, bgContainer);

            return state;
        }

	    public static Product GetProductWithExifImage()
	    {
	        // Loads a JPEG from the TestSourceImages subfolder and shows it at 200x200.
	        return CreateProductWithImageItem("ProductWithExifImage", System.IO.Path.Combine(TestResourcesPath, @"TestSourceImages\test\ExifRotated.jpeg"), new Size(200, 200));
	    }

		/// <summary>
		/// Builds a product with a new random GUID id. The surface and its single print area both
		/// match imageSize exactly, and the image fills them from the origin.
		/// </summary>
		public static Product CreateProductWithImageItem(string productName, string filePath, Size imageSize)
	    {
	        var imageItem = new ImageItem(new FileInfo(filePath), new PointF(0, 0), imageSize.Width, imageSize.Height);
	        var product = new Product(Guid.NewGuid().ToString(), productName);
		    product.Surfaces.Add(new Surface(imageSize.Width, imageSize.Height)
	        {
	            PrintAreas =
	            {
	                new PrintArea
	                {
	                    Bounds = new RectangleF(0, 0, imageSize.Width, imageSize.Height)
	                }
	            },
	            Containers =
	            {
	                new SurfaceContainer(new[] {imageItem})
	                {
	                    Name = Const.MainContainerName
	                }
	            }
	        });
	        return product;
	    }

		/// <summary>
		/// An 800x600 product with a full-surface print area and one main container. Its items come
		/// from GetItemsForPermissionsProduct, which receives value, visible and group unchanged.
		/// </summary>
		public static SpState GetPermissionsProduct(IImageLoader imageLoader, object value = null, bool visible = true, bool group = false)
		{
			int w = 800;
			int h = 600;

			Product p = new Product(System.Guid.NewGuid().ToString(), "Permissions")
			{
				Surfaces =
				{
					new Surface(w, h)
					{
						PrintAreas =
						{
							new PrintArea { Bounds = new RectangleF(0, 0, w, h) }
						},
						Containers =
						{
							new SurfaceContainer(GetItemsForPermissionsProduct(imageLoader, w, h, value, visible, group)) { Name = Const.MainContainerName }
						}
					}
				}
			};

			return new SpState() { Product = p };
		}

		/// <summary>
		/// Builds the same fixed set of items every time; value decides which single permission
		/// setting differs from the defaults. Only the first matching type check applies. A bool
		/// sets Locked on the items, and a permissions object replaces the matching default. Null
		/// or any other type leaves everything at its default.
		/// </summary>
		private static IEnumerable<Item> GetItemsForPermissionsProduct(IImageLoader imageLoader, int width, int height, object value = null, bool visible = true, bool group = false)
		{
			//create default permissions
			bool locked = false;
			VisualizationPermissions visualizationPermissions = new VisualizationPermissions();
			ItemPermissions itemPermissions = new ItemPermissions();
			FrontendPermissions frontendPermissions = new FrontendPermissions();
			ShapePermissions shapePermissions = new ShapePermissions();
			TextPermissions textPermissions = new TextPermissions();
			ImagePermissions imagePermissions = new ImagePermissions();
			PlaceholderPermissions placeholderPermissions = new PlaceholderPermissions();
			LinePermissions linePermissions = new LinePermissions();
			// Stays null unless value is a ManipulationPermissions, and then it is applied only in
			// the loop after the items are built.
			ManipulationPermissions manipulationPermissions = null;

			//check value
			if (value is bool)
			{
				locked = (bool)value;
			}
			else if (value is ManipulationPermissions)
			{
				manipulationPermissions = (ManipulationPermissions)value;
			}
			else if (value is VisualizationPermissions)
			{
				visualizationPermissions = (VisualizationPermissions)value;
			}
			else if (value is ItemPermissions)
			{
				itemPermissions = (ItemPermissions)value;
			}
			else if (value is FrontendPermissions)
			{
				frontendPermissions = (FrontendPermissions)value;
			}
			else if (value is ShapePermissions)
			{
				shapePermissions = (ShapePermissions)value;
			}
			else if (value is LinePermissions)
			{
				linePermissions = (LinePermissions)value;
			}
			else if (value is TextPermissions)
			{
				textPermissions = (TextPermissions)value;
			}
			else if (value is ImagePermissions)
			{
				imagePermissions = (ImagePermissions)value;
			}
			else if (value is PlaceholderPermissions)
			{
				placeholderPermissions = (PlaceholderPermissions)value;
			}

			//create path object for Path item and CurvedText
			Path pathObject = new Path();
			// Integer division matters here. With width 800 and height 600, the triangle runs
			// (306, 10), (400, 290), (210, 290) and closes back at (306, 10).
			pathObject.MoveTo(width / 3 + 40, 10);
			pathObject.LineTo(width / 2, height / 2 - 10);
			pathObject.LineTo(width / 4 + 10, height / 2 - 10);
			pathObject.LineTo(width / 3 + 40, 10);

			Path curvedPathObject = new Path();
			// With 800x600, the straight text path for the curved text goes from (533, 400) to
			// (760, 560).
			curvedPathObject.MoveTo(2 * width / 3, 2 * height / 3);
			curvedPathObject.LineTo(width - 40, height - 40);

			//create items
			string imageSource = imageLoader.LoadImage(new System.IO.FileInfo(System.IO.Path.Combine(TestResourcesPath, "test1.jpg")));
			// Sits at (10, 310) for an 800x600 surface. Its height is then set to 280, which is
			// height / 2 - 20.
			ImageItem image = new ImageItem(imageSource, new PointF(10, 10 + height / 2))
			{
				Name = "Image",
				Visible = visible,
				Locked = locked,
				VisualizationPermissions = visualizationPermissions.Clone(),
				ItemPermissions = itemPermissions.Clone(),
				FrontendPermissions = frontendPermissions.Clone(),
				ImagePermissions = imagePermissions.Clone()
			};
			imageLoader.SetImageItemHeight(image, height / 2 - 20);
			// Placed at (256, 310), the same top-left corner as the placeholder frame below. It
			// carries no permissions of its own; the placeholder that holds it gets them instead.
			ImageItem innerImage = new ImageItem(imageSource, new PointF(10 + width/3 - 20, 10 + height/2))
			{
				Name = "Placeholder"
			};
			imageLoader.SetImageItemHeight(innerImage, height / 2 - 20);

			// Twelve items in all, two of them lines. Every item except the inner image takes the
			// shared Visible and Locked values. Most items get Clone()d permission objects, so
			// editing one item's permissions does not reach the others.
			Item[] items = new Item[]
			{
				new LineItem
				{
					Name = "Line",
					Color = RgbColors.FromGdiPlusColor(System.Drawing.Color.BlueViolet),
					Width = 5,
					SourcePoint0 = new Point(10, height/2),
					SourcePoint1 = new Point(width/2, height/2),
					Visible = visible,
					Locked = locked,
					VisualizationPermissions = visualizationPermissions.Clone(),
					ItemPermissions = itemPermissions.Clone(),
					FrontendPermissions = frontendPermissions.Clone(),
					LinePermissions = linePermissions.Clone()
				},
				new LineItem
				{
					Name = "Line",
					Color = RgbColors.FromGdiPlusColor(System.Drawing.Color.BlueViolet),
					Width = 5,
					SourcePoint0 = new Point(3, height),
					SourcePoint1 = new Point(3, height/2),
					Visible = visible,
					Locked = locked,
					VisualizationPermissions = visualizationPermissions.Clone(),
					ItemPermissions = itemPermissions.Clone(),
					FrontendPermissions = frontendPermissions.Clone(),
					LinePermissions = linePermissions.Clone()
				},
				new RectangleItem
				{
					Name = "Rectangle",
					SourceRectangle = new RectangleF(10, 10, width/4 - 20, height/4 - 20),
					FillColor = RgbColors.FromGdiPlusColor(System.Drawing.Color.Beige),
					Visible = visible,
					Locked = locked,
					VisualizationPermissions = visualizationPermissions.Clone(),
					ItemPermissions = itemPermissions.Clone(),
					FrontendPermissions = frontendPermissions.Clone(),
					ShapePermissions = shapePermissions.Clone()
				},
				new EllipseItem
				{
					Name = "Ellipse",
					SourceRectangle = new RectangleF(10, height/4, width/4 - 20, height/4 - 20),
					FillColor = RgbColors.FromGdiPlusColor(System.Drawing.Color.BlueViolet),
					Visible = visible,
					Locked = locked,
					VisualizationPermissions = visualizationPermissions.Clone(),
					ItemPermissions = itemPermissions.Clone(),
					FrontendPermissions = frontendPermissions.Clone(),
					ShapePermissions = shapePermissions.Clone()
				},
				new ShapeItem
				{
					Name = "Shape",
					SourcePath = pathObject,
					FillColor = RgbColors.FromGdiPlusColor(System.Drawing.Color.Coral),
					BorderColor = RgbColors.FromGdiPlusColor(System.Drawing.Color.BlueViolet),
					Visible = visible,
					Locked = locked,
					VisualizationPermissions = visualizationPermissions.Clone(),
					ItemPermissions = itemPermissions.Clone(),
					FrontendPermissions = frontendPermissions.Clone(),
					ShapePermissions = shapePermissions.Clone()
				},
				new BoundedTextItem
				{
					Name = "BoundedText",
					TextRectangle = new RectangleF(10 + width/2, 10, width/2 - 20, height/6 - 20),
					Text = "<p><span>Bounded (rich): Lorem ipsum dolor sit amet, consectetur adipisicing elit</span></p>",
					Font = { PostScriptName="Roboto-Regular", Size=24 },
					Visible = visible,
					Locked = locked,
					VisualizationPermissions = visualizationPermissions.Clone(),
					ItemPermissions = itemPermissions.Clone(),
					FrontendPermissions = frontendPermissions.Clone(),
					TextPermissions = textPermissions.Clone()
				},
				new PathBoundedTextItem("", null, null, 10)
				{
					Name = "RichText",
					BoundingPaths = new[]
					{
						Path.CreateRectanglePath(10 + width/2, height/6, width/4 - 20, height/6 - 20),
						Path.CreateRectanglePath(3 * width/4 - 10, height/6, width/4 - 20, height/6 - 20)
					},
					Text = "<p><span>PathBounded (rich): Lorem ipsum dolor sit amet, consectetur adipisicing elit</span></p>",
					Font = { PostScriptName="Roboto-Regular", Size=24 },
					Visible = visible,
					Locked = locked,
					VisualizationPermissions = visualizationPermissions.Clone(),
					ItemPermissions = itemPermissions.Clone(),
					FrontendPermissions = frontendPermissions.Clone(),
					TextPermissions = textPermissions.Clone()
				},
				new AutoScaledTextItem("", new RectangleF(), null, 10)
				{
					Name = "AutoScaledText",
					TextRectangle = new RectangleF(10 + width/2, height/3, width/2 - 20, height/6 - 20),
					Text = "AutoScaled: Lorem ipsum",
					Font = { PostScriptName="Roboto-Regular", Size=24 },
					Visible = visible,
					Locked = locked,
					VisualizationPermissions = visualizationPermissions,
					ItemPermissions = itemPermissions.Clone(),
					FrontendPermissions = frontendPermissions.Clone(),
					TextPermissions = textPermissions.Clone()
				},
				new PlainTextItem
				{
					Name = "PlainText",
					BaselineLocation = new PointF(2 * width/3, height/2 + 20),
					Text = "Plain: Lorem ipsum",
					Font = { PostScriptName="Roboto-Regular", Size=24 },
					Visible = visible,
					Locked = locked,
					VisualizationPermissions = visualizationPermissions.Clone(),
					ItemPermissions = itemPermissions.Clone(),
					FrontendPermissions = frontendPermissions.Clone(),
					TextPermissions = textPermissions.Clone()
				},
				new CurvedTextItem
				{
					Name = "CurvedText",
					TextPath = curvedPathObject,
					Text = "Curved: Lorem ipsum",
					Font = { PostScriptName="Roboto-Regular", Size=24 },
					Visible = visible,
					Locked = locked,
					VisualizationPermissions = visualizationPermissions.Clone(),
					ItemPermissions = itemPermissions.Clone(),
					FrontendPermissions = frontendPermissions.Clone(),
					TextPermissions = textPermissions.Clone()
				},
				image,
				new PlaceholderItem
				{
					Name = "Placeholder",
					Content = innerImage,
					SourcePath = Path.CreateRectanglePath(10 + width/3 - 20, 10 + height/2, width/4, height/2 - 20),
					Visible = visible,
					Locked = locked,
					VisualizationPermissions = visualizationPermissions.Clone(),
					ItemPermissions = itemPermissions.Clone(),
					FrontendPermissions = frontendPermissions.Clone(),
					PlaceholderPermissions = placeholderPermissions.Clone()
				}
			};

			//check manipulationPermissions
			if (manipulationPermissions != null)
			{
				// Each top-level item gets its own clone. With group true, the clones sit on the
				// children, not on the GroupItem.
				foreach (Item item in items)
				{
					item.ManipulationPermissions = manipulationPermissions.Clone();
				}
			}

			//group or not
			if (!group)
			{
				// Without grouping, every item becomes a direct child of the main container.
				return items;
			}
			else
			{
				// With grouping, the container holds one GroupItem that wraps all the items.
				return new Item[] { new GroupItem(items) };
			}
		}

		/// <summary>
		/// An 800x800 surface with a safety line of Margin(10, 70) and step 3. The main container
		/// is limited to the top-right quadrant (400, 0, 400, 400). The background container holds
		/// two locked rectangles: a white one over the whole surface and a CadetBlue one that shows
		/// the main region.
		/// </summary>
		public static SpState GetWarningProduct(IFileCache fileCache, IImageLoader imageLoader, int hiResDpi)
		{
			var product = new Product();
			var surface = new Surface(800, 800);
			product.Surfaces.Add(surface);

			var printArea = new PrintArea(new RectangleF(0, 0, surface.Width, surface.Height));
			var safetyLine = new SafetyLine { Margin = new Margin(10, 70), StepPx = 3 };
			printArea.SafetyLines.Add(safetyLine);
			surface.PrintAreas.Add(printArea);

			var bgContainer = new SurfaceContainer { Name = Const.BgContainerName };
			var mainContainerRegion = new RectangleF(400, 0, 400, 400);
			var mainContainer = new SurfaceContainer { Name = Const.MainContainerName, Region = mainContainerRegion };
			surface.Containers.Add(bgContainer);
			surface.Containers.Add(mainContainer);

			bgContainer.Items.Add(new RectangleItem { SourceRectangle = new RectangleF(0, 0, surface.Width, surface.Height), FillColor = RgbColor.White, Locked = true });
			bgContainer.Items.Add(new RectangleItem { SourceRectangle = mainContainerRegion, FillColor = RgbColors.FromGdiPlusColor(System.Drawing.Color.CadetBlue), Locked = true });

			string imageFilename = fileCache.AddFile(System.IO.Path.Combine(TestResourcesPath, "test2.png"));

			var imageWarningItem = new ImageItem(imageFilename, new PointF(200, 500))
			{
				Name = "Image with warning",
				ViolationSettings = new ImageViolationSettings(true) { AllowRegion = false },
				ImagePermissions = { AllowChangeImage = false }
			};
			// The extended source gives the image's pixel size, which is used to size both image
			// items relative to hiResDpi.
			var extImgSrc = imageLoader.GetExtendedImageSource(imageWarningItem.Source);
			// Pixels * 72 / dpi turns a pixel count into a size in points, and adding 1 makes the
			// item slightly larger than at exactly hiResDpi. For example, 1440 px at 300 dpi gives
			// 345.6 + 1 = 346.6, an effective resolution of about 299.1 dpi.
			imageLoader.SetImageItemWidth(imageWarningItem, 72.0f  * extImgSrc.Width.Value / (float)hiResDpi + 1f, false);
			imageLoader.SetImageItemHeight(imageWarningItem, 72.0f  * extImgSrc.Height.Value / (float)hiResDpi + 1f, false);
			
			mainContainer.Items.Add(imageWarningItem);

			var imageItem = new ImageItem(imageFilename, new PointF(400, 500))
			{
				Name = "Image without warning",
				ViolationSettings = new ImageViolationSettings(true) { AllowRegion = false },
				ImagePermissions = { AllowChangeImage = false }
			};

			mainContainer.Items.Add(imageItem);

			// Subtracting 1 makes the item slightly smaller. With the same 1440 px at 300 dpi,
			// 344.6 gives about 300.9 dpi. The two images thus sit just below and just above
			// hiResDpi.
			imageLoader.SetImageItemWidth(imageItem, 72.0f * extImgSrc.Width.Value / (float)hiResDpi - 1f, false);
			imageLoader.SetImageItemHeight(imageItem, 72.0f * extImgSrc.Height.Value / (float)hiResDpi - 1f, false);

			// Text and OriginalText are set separately. The baseline at x = 40 lies left of the
			// main region, which starts at x = 400, and y = 30 is within the 70 margin.
			var textWarningItem = new PlainTextItem
			{
				Text = "With region warning\nWith safety lines warning",
				OriginalText = "With region warning",
				BaselineLocation = new PointF(40f, 30f),
				Font = { PostScriptName = "Roboto-Regular", Size = 25 },
				Color = RgbColor.Black
			};
			mainContainer.Items.Add(textWarningItem);

			// Also at x = 40, left of the region, but lower on the page at y = 150.
			var textNoWarningOutItem = new PlainTextItem
			{
				Text = "With region warning",
				OriginalText = "Text without warning",
				BaselineLocation = new PointF(40f, 150f),
				Font = { PostScriptName = "Roboto-Regular", Size = 25 },
				Color = RgbColor.Black,
			};
			mainContainer.Items.Add(textNoWarningOutItem);


			// At x = 410, just inside the region's left edge, and at y = 30, again within the 70
			// margin.
			var textWarningOutItem = new PlainTextItem
			{
				Text = "With safety lines warning",
				OriginalText = "Text with warning",
				BaselineLocation = new PointF(400 + 10f, 30f),
				Font = { PostScriptName = "Roboto-Regular", Size = 25 },
				Color = RgbColor.Black,
			};
			mainContainer.Items.Add(textWarningOutItem);

			// At x = 410 and y = 150, inside the region.
			var textNoWarningInItem = new PlainTextItem
			{
				Text = "Text without warning",
				OriginalText = "Text without warning",
				BaselineLocation = new PointF(400 + 10f, 150f),
				Font = { PostScriptName = "Roboto-Regular", Size = 25 },
				Color = RgbColor.Black,
			};
			mainContainer.Items.Add(textNoWarningInItem);

			// A 300x30 box holding a long string at size 25, with CheckTextCrop on and AllowRegion
			// false in its violation settings.
			var boundedCropWarningItem = new BoundedTextItem
			{
				Text = "Text with crop warning          !!!!!!!!!!!!!!!!!!!!!",
				TextRectangle = new RectangleF(40, 300, 300, 30),
				Font = { PostScriptName = "Roboto-Regular", Size = 25 },
				CheckTextCrop = true,
				ViolationSettings = new TextViolationSettings(true) { AllowRegion = false },			
			};

			mainContainer.Items.Add(boundedCropWarningItem);

			// Same box size, font and settings as the item above, but with shorter text, 50 units
			// lower.
			var boundedCropNoWarningItem = new BoundedTextItem
			{
				Text = "Text without crop warning",
				TextRectangle = new RectangleF(40, 350, 300, 30),
				Font = { PostScriptName = "Roboto-Regular", Size = 25 },
				CheckTextCrop = true,
				ViolationSettings = new TextViolationSettings(true) { AllowRegion = false },
			};

			mainContainer.Items.Add(boundedCropNoWarningItem);

			return new SpState { Product = product };
		}

		/// <summary>
		/// Four items on an 800x800 surface. For each kind, one image and one text keep the default
		/// permissions and the other gets ItemPermissions(false) plus ShapePermissions(false) or
		/// TextPermissions(false). Both images come from the same file-cache entry and are set to
		/// width 200.
		/// </summary>
		public static SpState GetMultiselectionProduct(IFileCache fileCache, IImageLoader imageLoader)
		{
			var product = new Product();
			var surface = new Surface(800, 800);
			product.Surfaces.Add(surface);

			var printArea = new PrintArea(new RectangleF(0, 0, surface.Width, surface.Height));
			surface.PrintAreas.Add(printArea);

			var mainContainer = new SurfaceContainer { Name = Const.MainContainerName };
            surface.Containers.Add(mainContainer);

			string imageFilename = fileCache.AddFile(System.IO.Path.Combine(TestResourcesPath, "test1.jpg"));

			var includedImage = new ImageItem(imageFilename, new PointF(200, 500))
			{
				Name = "Permissions = true",
			};
			imageLoader.SetImageItemWidth(includedImage, 200, true);

			mainContainer.Items.Add(includedImage);

			var excludedImage = new ImageItem(imageFilename, new PointF(500, 500))
			{
				Name = "Permissions = false",
				ShapePermissions = new ShapePermissions(false),
				ItemPermissions = new ItemPermissions(false)
			};
		    imageLoader.SetImageItemWidth(excludedImage, 200, true);
            mainContainer.Items.Add(excludedImage);

			var includedText = new PlainTextItem
			{
				Text = "Permissions = true",
				OriginalText = "Permissions = true",
				BaselineLocation = new PointF(10, 30),
				Font = { PostScriptName = "Roboto-Regular", Size = 25 },
				Color = RgbColor.Black,
			};
			mainContainer.Items.Add(includedText);

			var excludedText = new PlainTextItem
			{
				Text = "Permissions = false",
				OriginalText = "Permissions = false",
				BaselineLocation = new PointF(60, 90),
				Font = { PostScriptName = "Roboto-Regular", Size = 25 },
				Color = RgbColor.Black,
				TextPermissions = new TextPermissions(false),
				ItemPermissions = new ItemPermissions(false)
			};
			mainContainer.Items.Add(excludedText);

			return new SpState { Product = product };
		}

        /// <summary>
        /// Uses the fixed id "EmptyProduct" and an empty name. The 1000x1000 surface has an 800x800
        /// print area at the origin and one main container with no items. It is wrapped with the
        /// SpState(product) constructor instead of an initializer.
        /// </summary>
        public static SpState GetEmptyProduct()
	    {
	        var product = new Product("EmptyProduct", "", new Collection<Surface>
            {
                new Surface(1000, 1000, null, new Collection<PrintArea>
                {
                    new PrintArea(new RectangleF(0, 0, 800, 800))
                })
                {
                    Containers = new Collection<SurfaceContainer>
                    {
                        new SurfaceContainer()
                        {
                            Name = Const.MainContainerName
                        }
                    }
                }
            });
            return new SpState(product);
	    }

	    public static SpState GetForegroundContainerProduct()
	    {
	        // Builds a 150x100 rectangle around a center with rotation 0. For example, a center of
	        // (250, 150) gives (175, 100, 150, 100).
	        Func<float, float, RgbColor, string, RectangleItem> rect = (centerX, centerY, color, name) => new RectangleItem { SourceRectangle = new RotatedRectangleF(centerX, centerY, 150, 100, 0).ToRectangleF(), FillColor = color, Name = name };

	        // Despite the variable name, this container is named as the main container; it comes
	        // first, and the foreground container second.
	        var bgContainer = new SurfaceContainer()
	        {
	            Name = Const.MainContainerName
	        };
	        // The centers sit at a third, half and two thirds of the 500-wide surface. Rectangle2
	        // at (250, 150) is centred on the 500x300 surface.
	        bgContainer.Items.Add(rect(333.33333f, 200, RgbColors.FromGdiPlusColor(System.Drawing.Color.LightSeaGreen), "Rectangle3"));
	        bgContainer.Items.Add(rect(250, 150, RgbColors.FromGdiPlusColor(System.Drawing.Color.Beige), "Rectangle2"));
	        var fgContainer = new SurfaceContainer
	        {
	            Name = Const.FgContainerName
	        };
	        fgContainer.Items.Add(rect(166.66667f, 100, RgbColors.FromGdiPlusColor(System.Drawing.Color.AliceBlue), "Rectangle1"));


	        // The surface, its full-size print area and the container order are all set in one
	        // object initializer.
	        var product = new Product(null, "Foreground")
	        {
	            Surfaces =
	            {
	                new Surface(500, 300)
	                {
	                    PrintAreas = { new PrintArea { Bounds = new RectangleF(0, 0, 500, 300) } },
	                    Containers =
	                    {
	                        bgContainer, fgContainer
	                    }
	                }
	            }
	        };

	        return new SpState { Product = product };
	    }

		public static SpState GetShortPathShapeItemProduct()
	    {
	        // The SVG path string is parsed inline into a ShapeItem, which is placed through
	        // CreateSingleItemProduct.
	        return CreateSingleItemProduct(
		        new ShapeItem(Path.FromSvgString("M 117.3542 60.79129 C 117.3542 49.75529 100.1641 40.80905 78.9608 40.80905 C 57.75585 40.80905 40.56581 49.75529 40.56581 60.79129 C 101.4073 80.10604 117.3542 71.41891 117.3542 60.79129 Z")),
                "ShortPathProduct");
		}

	    public static SpState GetLongPathShapeItemProduct()
	    {
	        // Reads the SVG path text from path.txt under TestResourcesPath. File.ReadAllText
	        // throws if the file is missing.
	        return CreateSingleItemProduct(
		        new ShapeItem(Path.FromSvgString(File.ReadAllText(System.IO.Path.Combine(TestResourcesPath, "path.txt")))),
                "LongPathProduct");
		}
	}
}
