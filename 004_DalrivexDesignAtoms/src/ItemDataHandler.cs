/*
 * Applies a partial set of values held in an ItemData to design items in place. It is a visitor
 * whose Visit overload for each item kind runs a fixed sequence of small Apply steps, and most
 * steps return at once when their ItemData field is null, so only supplied values change. Groups
 * and cliparts pass the same handler to every child. Placeholders first build new image or barcode
 * content, then visit that content with a second handler made from the nested Content data. Image
 * references resolve through public, user or remote-cache sources; unresolvable ones throw
 * ItemDataImageNotFoundException. Size and location are applied by scaling and translating each
 * item's transform relative to its source rectangle.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert.Psd;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using Dalrivex.DesignAtoms.Storage.FileCache;
using NLog;
using static Dalrivex.DesignAtoms.Model.Const;
using FontSettings = Dalrivex.DesignAtoms.Model.Items.FontSettings;
using ShadowSettings = Dalrivex.DesignAtoms.Model.Items.ShadowSettings;
using StrokeSettings = Dalrivex.DesignAtoms.Model.Items.StrokeSettings;

namespace Dalrivex.DesignAtoms
{
	public class ItemDataHandler : ItemVisitor<Task>
	{
		/// <summary>
		/// Holds the values to apply; read by every Apply step and, in the barcode branch of
		/// ApplyContent, also written to.
		/// </summary>
		private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
		private readonly ItemData _itemData;
		private readonly IConfiguration _configuration;
		private readonly IImageLoader _imageLoader;
		private readonly IItemHandlerFactory _itemHandlerFactory;
		private readonly IRemoteImageLoader _remoteImageLoader;
		private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;
		private readonly IUserImagesProvider _userImagesProvider;
		private readonly IPublicImagesProvider _publicImagesProvider;
		/// <summary>
		/// May be null; only the user-image branch of ApplyImage needs it, and that branch throws
		/// when it is missing.
		/// </summary>
		private readonly ISessionContext _sessionContext;

		/// <summary>
		/// Only itemData is null-checked. The other services are used lazily by the steps that need
		/// them, so a missing one fails only when its step runs.
		/// </summary>
		public ItemDataHandler(ItemData itemData, IConfiguration configuration, IImageLoader imageLoader, IItemHandlerFactory itemHandlerFactory, IRemoteImageLoader remoteImageLoader, IFileCacheImageParamsReader fileCacheImageParamsReader, IUserImagesProvider userImagesProvider, IPublicImagesProvider publicImagesProvider, ISessionContext sessionContext = null)
		{
			_itemHandlerFactory = itemHandlerFactory;
			_configuration = configuration;
			_imageLoader = imageLoader;
			_remoteImageLoader = remoteImageLoader;
			_fileCacheImageParamsReader = fileCacheImageParamsReader;
			_userImagesProvider = userImagesProvider;
			_publicImagesProvider = publicImagesProvider;
			_sessionContext = sessionContext;
			_itemData = itemData ?? throw new ArgumentNullException("itemData");
		}

		public override async Task Visit(SmartItem smart)
		{
			// Do not update content for  smart item because of crashes and it is not necessary yet.
		}

		/// <summary>
		/// Barcode content is set before size and location, so the later steps act on the item
		/// carrying the new value.
		/// </summary>
		public override async Task Visit(BarcodeItem barcode)
		{
			ApplyBarcodeContent(barcode);
			ApplySize(barcode);
			ApplyLocation(barcode);
			ApplyOpacity(barcode);
			ApplyBorderWidth(barcode);
			ApplyBorderColor(barcode);
			ApplyBarcodeColor(barcode);
			ApplyOverprintStroke(barcode);
			ApplyOverprintFill(barcode);
		}

		/// <summary>
		/// Size and location are applied before the image is swapped. The rectangle is then
		/// refitted with KeepAspect and no parent placeholder, but only when an image path was
		/// supplied.
		/// </summary>
		public override async Task Visit(ImageItem image)
		{
			ApplySize(image);
			ApplyLocation(image);
			await ApplyImage(image).ConfigureAwait(false);
			if (_itemData.Image != null)
				ImageItemHandler.UpdateImageItemRectangle(_itemHandlerFactory, _imageLoader, image, false, PlaceholderItem.ResizeMode.KeepAspect, null);
			ApplyOpacity(image);
			ApplyBorderWidth(image);
			ApplyBorderColor(image);
			ApplyColor(image);
			ApplyFillColor(image);
			ApplyOverprintStroke(image);
			ApplyOverprintFill(image);
		}

		public override async Task Visit(DashedLineItem dashedLine)
		{
			ApplyOpacity(dashedLine);
			ApplyColor(dashedLine);
			ApplyWidth(dashedLine);
			ApplyAltColor(dashedLine);
			ApplyDashWidth(dashedLine);
			ApplyAltDashWidth(dashedLine);
			ApplySourcePoint0(dashedLine);
			ApplySourcePoint1(dashedLine);
			ApplyOverprintStroke(dashedLine);
		}

		public override async Task Visit(LineItem line)
		{
			ApplyOpacity(line);
			ApplyColor(line);
			ApplyWidth(line);
			ApplySourcePoint0(line);
			ApplySourcePoint1(line);
			ApplyOverprintStroke(line);
		}

		public override async Task Visit(EllipseItem ellipse)
		{
			ApplyBorderWidth(ellipse);
			ApplyBorderColor(ellipse);
			ApplyFillColor(ellipse);
			ApplyOpacity(ellipse);
			ApplyLocation(ellipse);
			ApplySize(ellipse);
			ApplyOverprintStroke(ellipse);
			ApplyOverprintFill(ellipse);
		}

		public override async Task Visit(PolylineItem polyline)
		{
			ApplyOpacity(polyline);
			ApplyColor(polyline);
			ApplyWidth(polyline);
		}

		public override async Task Visit(RectangleItem rectangle)
		{
			ApplyBorderWidth(rectangle);
			ApplyBorderColor(rectangle);
			ApplyFillColor(rectangle);
			ApplyOpacity(rectangle);
			ApplyLocation(rectangle);
			ApplySize(rectangle);
			ApplyOverprintStroke(rectangle);
			ApplyOverprintFill(rectangle);
		}

		public override async Task Visit(PlainTextItem plainText)
		{
			ApplyBaseTextProperties(plainText);
			ApplyIsVertical(plainText);
		}

		public override async Task Visit(BoundedTextItem boundedText)
		{
			ApplyBaseTextProperties(boundedText);
			ApplyIsVertical(boundedText);
			ApplyTextVerticalAlign(boundedText);
		}

		/// <summary>
		/// The cast yields null when the factory returns another handler type, and then both size
		/// updates are skipped. The second UpdateSize follows ValidRect = false so the size is
		/// computed again after the text and font changes.
		/// </summary>
		public override async Task Visit(CurvedTextItem curvedText)
		{
			var handler = _itemHandlerFactory.CreateItemHandler(curvedText) as CurvedTextItemHandler;
			handler?.UpdateSize();
			ApplyBaseTextProperties(curvedText);
			// Underline is stripped from the rich text after ApplyUnderline has run, so curved
			// text ends up without underline markup.
			curvedText.Text = RichTextBuilder.RemoveUnderline(curvedText.Text);
            if (handler != null)
            {
	            handler.ValidRect = false;
	            handler.UpdateSize();
			}    
		}

		public override async Task Visit(PathBoundedTextItem pathBoundedText)
		{
			ApplyBaseTextProperties(pathBoundedText);
			ApplyIsVertical(pathBoundedText);
		}

		public override async Task Visit(AutoScaledTextItem autoScaledText)
		{
			ApplyBaseTextProperties(autoScaledText);
			ApplyIsVertical(autoScaledText);
		}

		/// <summary>
		/// Text and font come before size, location and colors. TextFillColor, when present, wins
		/// over FillColor for the text's fill; FillColor is used only when TextFillColor is null.
		/// </summary>
		private void ApplyBaseTextProperties(BaseTextItem text)
		{
			ApplyText(text);
			ApplyFont(text);
			ApplyUnderline(text);
			ApplyColor(text);
			ApplyTextAlign(text);
			ApplyLeading(text);
			ApplyTracking(text);
			ApplySize(text);
			ApplyLocation(text);
			ApplyShadow(text);
			ApplyStroke(text);
			ApplyOpacity(text);
			ApplyBorderColor(text);
			if (_itemData.TextFillColor != null)
			{
				ApplyTextFillColor(text);
			}
			else
			{
				ApplyFillColor(text);
			}

			ApplyBorderWidth(text);
			ApplyOverprintText(text);
			ApplyOverprintStroke(text);
			ApplyOverprintFill(text);
		}

		private void ApplyOverprintText(BaseTextItem text)
		{
			if (!_itemData.OverprintText.HasValue) return;
			text.OverprintText = _itemData.OverprintText.Value;
		}

		/// <summary>
		/// Two overloads exist because LineItem and ShapeItem each declare their own
		/// OverprintStroke; both copy the flag only when it has a value.
		/// </summary>
		private void ApplyOverprintStroke(ShapeItem shapeItem)
		{
			if (!_itemData.OverprintStroke.HasValue) return;
			shapeItem.OverprintStroke = _itemData.OverprintStroke.Value;
		}

		private void ApplyOverprintStroke(LineItem lineItem)
		{
			if (!_itemData.OverprintStroke.HasValue) return;
			lineItem.OverprintStroke = _itemData.OverprintStroke.Value;
		}

		private void ApplyOverprintFill(ShapeItem shapeItem)
		{
			if (!_itemData.OverprintFill.HasValue) return;
			shapeItem.OverprintFill = _itemData.OverprintFill.Value;
		}

		public override async Task Visit(GridItem grid)
		{
			ApplyOpacity(grid);
			ApplyColor(grid);
		}

		/// <summary>
		/// Size and location run before ApplyContent so that new content is built on the
		/// placeholder's updated rectangle. Opacity runs after it so the new image content also
		/// receives the opacity.
		/// </summary>
		public override async Task Visit(PlaceholderItem placeholder)
		{
			ApplySize(placeholder);
			ApplyLocation(placeholder);
			await ApplyContent(placeholder).ConfigureAwait(false);
			ApplyOpacity(placeholder);
			ApplyBorderWidth(placeholder);
			ApplyBorderColor(placeholder);
			ApplyFillColor(placeholder);
			// The content is visited again only when new content was supplied, so the nested
			// content data lands on the freshly built inner item.
			if (_itemData.Content != null && placeholder.Content != null)
			{
				// The nested handler shares every service with this one but reads
				// _itemData.Content, so the outer data and the content data stay separate.
				var contentHandler = new ItemDataHandler(_itemData.Content, _configuration, _imageLoader, _itemHandlerFactory, _remoteImageLoader, _fileCacheImageParamsReader, _userImagesProvider, _publicImagesProvider, _sessionContext);
				await placeholder.Content.Accept(contentHandler).ConfigureAwait(false);
			}
		}

		public override async Task Visit(ShapeItem shape)
		{
			ApplyBorderWidth(shape);
			ApplyBorderColor(shape);
			ApplyFillColor(shape);
			ApplyOpacity(shape);
			ApplyLocation(shape);
			ApplySize(shape);
			ApplyOverprintStroke(shape);
			ApplyOverprintFill(shape);
		}

		/// <summary>
		/// The clipart is first visited as a group, so each child receives this ItemData. Then
		/// ClipartColors are matched to ColorGroups by index. For example, 3 colors and 2 groups
		/// give only 2 assignments, and a null or unparseable entry leaves its group unchanged.
		/// </summary>
		public override async Task Visit(ClipartItem clipartItem)
		{
			await Visit((GroupItem) clipartItem).ConfigureAwait(false);

			if (_itemData.ClipartColors == null)
			{
				return;
			}

			for (int i = 0; i < Math.Min(_itemData.ClipartColors.Length, clipartItem.ColorGroups.Count()); i++)
			{
				string colorStr = _itemData.ClipartColors[i];
				if (colorStr == null)
				{
					continue;
				}

				Model.Color.Color color = ColorUtils.ParseWebColor(colorStr);
				if (color == null)
				{
					continue;
				}

				clipartItem.SetColor(clipartItem.ColorGroups[i], color);
			}
		}

		/// <summary>
		/// Children are visited one after another with this same handler, so every child gets the
		/// same values. Nested groups recurse through their own Accept calls.
		/// </summary>
		public override async Task Visit(GroupItem groupItem)
		{
			foreach (var item in groupItem.Items)
			{
				await item.Accept(this).ConfigureAwait(false);
			}
		}

		private void ApplyBarcodeContent(BarcodeItem barcode)
		{
			if (_itemData.BarcodeData?.BarcodeValue == null)
			{
				return;
			}

			var barcodeValue = _itemData.BarcodeData.BarcodeValue;

			barcode.BarcodeContent = barcodeValue;
		}

		/// <summary>
		/// Silhouette fill applies when the existing content is an ImageItem with that effect, or
		/// when the placeholder's ContentEffect already has it. The color then goes to
		/// ContentFillColor and to the content. Otherwise the placeholder is filled like any shape.
		/// An empty string counts as absent here.
		/// </summary>
		private void ApplyFillColor(PlaceholderItem placeholder)
		{
			if (String.IsNullOrEmpty(_itemData.FillColor))
			{
				return;
			}

			if (placeholder.Content is ImageItem {Effect: ImageEffect.SilhouetteColorFill} || placeholder.ContentEffect == ImageEffect.SilhouetteColorFill)
			{
				placeholder.ContentEffect = ImageEffect.SilhouetteColorFill;

				if (!String.IsNullOrEmpty(_itemData.FillColor))
				{
					placeholder.ContentFillColor = ColorUtils.ParseWebColor(_itemData.FillColor);

					if (placeholder.Content != null)
					{
						placeholder.Content.FillColor = placeholder.ContentFillColor;
					}
				}
			}
			else
			{
				ApplyFillColor((ShapeItem) placeholder);
			}
		}

		private void ApplyFillColor(ShapeItem shape)
		{
			if (_itemData.FillColor == null)
			{
				return;
			}

			shape.FillColor = ColorUtils.ParseWebColor(_itemData.FillColor);
		}

		private void ApplyTextFillColor(BaseTextItem text)
		{
			if (_itemData.TextFillColor == null)
				return;

			text.FillColor = ColorUtils.ParseWebColor(_itemData.TextFillColor);
		}

		/// <summary>
		/// IsVertical is set only on the four listed text types, each through its own property. Any
		/// other BaseTextItem is left unchanged.
		/// </summary>
		private void ApplyIsVertical(BaseTextItem baseText)
		{
			if (_itemData.IsVertical == null)
				return;

			if (baseText is PlainTextItem plainText)
			{
				plainText.IsVertical = _itemData.IsVertical.Value;
			}
			else if (baseText is BoundedTextItem boundedText)
			{
				boundedText.IsVertical = _itemData.IsVertical.Value;
			}
			else if (baseText is PathBoundedTextItem pathBoundedText)
			{
				pathBoundedText.IsVertical = _itemData.IsVertical.Value;
			}
			else if (baseText is AutoScaledTextItem autoScaledText)
			{
				autoScaledText.IsVertical = _itemData.IsVertical.Value;
			}
		}

		private void ApplyUnderline(BaseTextItem textItem)
		{
			if (_itemData.Underline.HasValue)
			{
				textItem.Underline = _itemData.Underline.Value;
			}
		}

		/// <summary>
		/// Each font field is copied only when supplied. For example, only a Size keeps the
		/// existing PostScript name and style flags. The edited settings are then assigned back
		/// through the Font setter.
		/// </summary>
		private void ApplyFont(BaseTextItem textItem)
		{
			if (_itemData.Font == null)
			{
				return;
			}

			FontSettings font = textItem.Font;

			if (_itemData.Font.PostScriptName != null)
				font.PostScriptName = _itemData.Font.PostScriptName;
			if (_itemData.Font.Size != null)
				font.Size = _itemData.Font.Size.Value;
			if (_itemData.Font.FauxBold != null)
				font.FauxBold = _itemData.Font.FauxBold.Value;
			if (_itemData.Font.FauxItalic != null)
				font.FauxItalic = _itemData.Font.FauxItalic.Value;
			if (_itemData.Font.AllCaps != null)
				font.AllCaps = _itemData.Font.AllCaps.Value;
			
			textItem.Font = font;
		}

		/// <summary>
		/// Only the color changes, and only when the item already has a shadow. Supplied shadow
		/// data does not create a shadow on an item without one. ApplyStroke below follows the same
		/// rule.
		/// </summary>
		private void ApplyShadow(BaseTextItem text)
		{
			if (_itemData.Shadow == null)
				return;

			if (text.Shadow == null)
				return;

			ShadowSettings shadow = text.Shadow;

			if (_itemData.Shadow.Color != null)
				shadow.Color = ColorUtils.ParseWebColor(_itemData.Shadow.Color);

			text.Shadow = shadow;
		}

		private void ApplyStroke(BaseTextItem text)
		{
			if (_itemData.Stroke == null)
				return;

			if (text.Stroke == null)
				return;

			StrokeSettings stroke = text.Stroke;

			if (_itemData.Stroke.Color != null)
				stroke.Color = ColorUtils.ParseWebColor(_itemData.Stroke.Color);

			text.Stroke = stroke;
		}

		private void ApplyColor(BaseTextItem textItem)
		{
			if (_itemData.Color == null)
			{
				return;
			}

			textItem.Color = ColorUtils.ParseWebColor(_itemData.Color);
		}

		private void ApplyColor(LineItem line)
		{
			if (_itemData.Color == null)
			{
				return;
			}

			line.Color = ColorUtils.ParseWebColor(_itemData.Color);
		}

		private void ApplyColor(PolylineItem line)
		{
			if (_itemData.Color == null)
			{
				return;
			}

			line.Color = ColorUtils.ParseWebColor(_itemData.Color);
		}

		/// <summary>
		/// Color tints an image through its overlay effect. If none exists, a new OverlayEffect
		/// carrying that color is attached.
		/// </summary>
		private void ApplyColor(ImageItem image)
		{
			if (_itemData.Color == null)
				return;

			if (image.OverlayEffect != null)
			{
				image.OverlayEffect.Color = ColorUtils.ParseWebColor(_itemData.Color);
			}
			else
			{
				image.OverlayEffect = new OverlayEffect(null)
				{
					Color = ColorUtils.ParseWebColor(_itemData.Color)
				};
			}
		}

		/// <summary>
		/// Grids ignore ItemData.Color and take separate horizontal and vertical line colors.
		/// Either one may be supplied alone.
		/// </summary>
		private void ApplyColor(GridItem grid)
		{
			if (_itemData.HorizontalLineColor != null)
			{
				grid.HorizontalLineColor = ColorUtils.ParseWebColor(_itemData.HorizontalLineColor);
			}

			if (_itemData.VerticalLineColor != null)
			{
				grid.VerticalLineColor = ColorUtils.ParseWebColor(_itemData.VerticalLineColor);
			}
		}

		private void ApplyWidth(LineItem line)
		{
			if (_itemData.Width == null)
			{
				return;
			}

			line.Width = _itemData.Width.Value;
		}

		private void ApplyWidth(PolylineItem line)
		{
			if (_itemData.Width == null)
			{
				return;
			}

			line.Width = _itemData.Width.Value;
		}

		private void ApplyAltColor(DashedLineItem dashedLine)
		{
			if (_itemData.AltColor == null)
			{
				return;
			}

			dashedLine.AltColor = ColorUtils.ParseWebColor(_itemData.AltColor);
		}

		private void ApplyDashWidth(DashedLineItem dashedLine)
		{
			if (_itemData.DashWidth == null)
			{
				return;
			}

			dashedLine.DashWidth = _itemData.DashWidth.Value;
		}

		private void ApplyAltDashWidth(DashedLineItem dashedLine)
		{
			if (_itemData.AltDashWidth == null)
			{
				return;
			}

			dashedLine.AltDashWidth = _itemData.AltDashWidth.Value;
		}

		/// <summary>
		/// A placeholder with no BarcodeFormat is treated as an image placeholder. Either branch
		/// replaces Content entirely. The early returns when no image or barcode data is supplied
		/// also leave IsStubContent untouched.
		/// </summary>
		private async Task ApplyContent(PlaceholderItem placeholder)
		{
			if (placeholder.BarcodeFormat == null)
			{
				// This is image placeholder..
				if (_itemData.Image == null)
				{
					return;
				}

				// The new image starts on the rectangle reported by the placeholder's handler and
				// inherits ContentEffect, so a silhouette setting carries over to the replacement.
				var placeholderRect = ((BaseRectangleItemHandler) _itemHandlerFactory.CreateItemHandler(placeholder)).Rectangle;
				RectangleF sourceRect = placeholderRect.ToRectangleF();

				placeholder.Content = new ImageItem(sourceRect.Location, sourceRect.Width, sourceRect.Height)
				{
					Effect = placeholder.ContentEffect
				};

				await ApplyImage(placeholder.Content as ImageItem).ConfigureAwait(false);
			}
			else
			{
				if (_itemData.BarcodeData == null)
				{
					return;
				}

				// A missing format is filled in from the placeholder and written back into the
				// shared ItemData, so it is included in the serialized barcode data below.
				_itemData.BarcodeData.BarcodeFormat =
					_itemData.BarcodeData.BarcodeFormat ?? placeholder.BarcodeFormat.Value;

				if (_itemData
					    .BarcodeData
					    .BarcodeFormat == WritableBarcodeFormat.QR_CODE && _itemData.BarcodeData.BarcodeSubType == BarcodeSubType.Auto)
				{
					_itemData.BarcodeData.BarcodeSubType = BarcodeSubType.Nested;
				}

				// QR, Aztec and PDF417 get a square box sized by the shorter side. Other formats
				// use the longer side as width and width / 2.5 as height. For example, 300x200
				// gives 200x200 for QR and 300x120 for a linear code.
				var barcodeItemSupportsOnlySquare =
					_itemData.BarcodeData.BarcodeFormat == WritableBarcodeFormat.QR_CODE ||
					_itemData.BarcodeData.BarcodeFormat == WritableBarcodeFormat.AZTEC ||
					_itemData.BarcodeData.BarcodeFormat == WritableBarcodeFormat.PDF_417;

				// The rectangle is built with angle 0 from the unrotated source rectangle. The
				// placeholder's rotation is copied onto the content afterwards.
				RotatedRectangleF placeholderRect = new RotatedRectangleF(
					placeholder.SourceRectangle,
					0.0f);

				placeholderRect.Width = barcodeItemSupportsOnlySquare ?
					Math.Min(placeholderRect.Width, placeholderRect.Height) :
					Math.Max(placeholderRect.Width, placeholderRect.Height);
				placeholderRect.Height = barcodeItemSupportsOnlySquare ?
					placeholderRect.Width :
					(float) (placeholderRect.Width / 2.5);

				RectangleF sourceRect = placeholderRect.ToRectangleF();

				// The whole BarcodeData is serialized as the barcode's content string, not only
				// its value. The white fill gives the barcode an opaque background.
				placeholder.Content = new BarcodeItem(
					_itemData.BarcodeData.BarcodeFormat ?? WritableBarcodeFormat.QR_CODE,
					BarcodeDataSerializer.Serialize(_itemData.BarcodeData),
					options: new BarcodeItem.EncodingOptions {PureBarcode = true},
					sourceRect.Location,
					sourceRect.Width,
					sourceRect.Height
				)
				{
					FillColor = RgbColors.White
				};
			}

			((ContentItem) placeholder.Content).Transform.Angle = placeholder.Transform.Angle;

			// The resize mode is stored before the fit below, which reads it from the placeholder.
			if (_itemData.ContentResizeMode != null)
			{
				placeholder.ContentResizeMode = _itemData.ContentResizeMode.Value;
			}

			// The content is fitted into the placeholder unless IgnoreExistingTransform is true.
			// ContentTransform is then applied on top of that fit.
			if (!_itemData.IgnoreExistingTransform.HasValue || _itemData.IgnoreExistingTransform.Value == false)
			{
				ImageItemHandler.UpdateImageItemRectangle(_itemHandlerFactory, _imageLoader, placeholder.Content, false, placeholder.ContentResizeMode, placeholder);
			}

			// ContentTransform is relative to the current transform. Angle and translation are
			// added, and scale is multiplied, so an existing ScaleX of 0.5 with a supplied 2
			// becomes 1.0. The angle is added before the zero-scale checks, so it is already
			// changed when one of them throws.
			if (_itemData.ContentTransform != null)
			{
				((ContentItem) placeholder.Content).Transform.Angle += _itemData.ContentTransform.Angle;
				
				if (_itemData.ContentTransform.ScaleX == 0)
				{
					throw new CcArgumentException("Incorrect argument value: scaleX can not be 0", "scaleX", placeholder.Content.Name);
				}
				if (_itemData.ContentTransform.ScaleY == 0)
				{
					throw new CcArgumentException("Incorrect argument value: scaleY can not be 0", "scaleY", placeholder.Content.Name);
				}

				((ContentItem)placeholder.Content).Transform.ScaleX *= _itemData.ContentTransform.ScaleX;
				((ContentItem)placeholder.Content).Transform.ScaleY *= _itemData.ContentTransform.ScaleY;
				((ContentItem)placeholder.Content).Transform.TranslateX += _itemData.ContentTransform.TranslateX;
				((ContentItem)placeholder.Content).Transform.TranslateY += _itemData.ContentTransform.TranslateY;
			}

			// Marks the placeholder as holding real content once new content has been built and
			// positioned.
			placeholder.IsStubContent = false;
		}

		/// <summary>
		/// The path's prefix picks the source. Public and user paths are checked for existence and
		/// stored without their leading characters. An "http" path, which also matches "https",
		/// goes through the remote loader's cache only when a loader exists. Without a loader it
		/// falls to the final branch and throws.
		/// </summary>
		private async Task ApplyImage(ImageItem image)
		{
			Console.WriteLine("ApplyImage [" + image.Name + "] => " + _itemData.Image);
			_logger.TraceExt("ApplyImage => " + _itemData.Image);
			if (_itemData.Image == null)
			{
				return;
			}

			var imagePath = _itemData.Image;

			if (imagePath.StartsWith(PublicImageKeyword))
			{
				if (!await _publicImagesProvider.IsExists(imagePath).ConfigureAwait(false))
				{
					ThrowImageNotFound(image, "Public image does not exist", imagePath);
				}

				image.Source = new ImageItem.ImageSource
				{
					Path = imagePath.Substring(7),
					Type = ImageItem.ImageSource.SourceType.PublicImage,
					SaveAspectRatio = true
				};
			}
			else if (imagePath.StartsWith(UserImageKeyword))
			{
				// User images are looked up per user, so the session context is needed to get the
				// user id for the existence check.
				if (_sessionContext == null)
				{
					throw new InvalidOperationException("ISessionContext is null, in order to user user images session context must be provided.");
				}
				var userId = _sessionContext.GetUserId();
				if (!await _userImagesProvider.IsExists(imagePath, userId).ConfigureAwait(false))
				{
					ThrowImageNotFound(image, "User image does not exist", imagePath);
				}

				image.Source = new ImageItem.ImageSource
				{
					Path = imagePath.Substring(5),
					Type = ImageItem.ImageSource.SourceType.UserImage,
					SaveAspectRatio = true
				};
			}
			else if (imagePath.StartsWith("http") && _remoteImageLoader != null)
			{
				// A malformed URL makes the Uri constructor throw before the try block, so that
				// error is not caught here.
				var key = _remoteImageLoader.GetImageUrlCacheName(new Uri(imagePath));

				// A null cache key leaves the image source unchanged without an error. Failures
				// while reading the cached parameters are logged and swallowed, so the item keeps
				// its previous source.
				if (key != null)
				{
					try
					{
						var sourceImageParams = _fileCacheImageParamsReader.GetSourceImageParams(key);
						var isVector = ImageItemHandler.VectorContentSupported(_configuration, sourceImageParams.FileFormat);
						image.Source = new ImageItem.ImageSource(key, sourceImageParams.Width, sourceImageParams.Height, isVector, 0);
					}
					catch (Exception e)
					{
						_logger.Error(e, $"Apply remote image error! StorageId: '{key}', itemId: '{image.Id}', Url: '{imagePath}'.");
					}
				}
			}
			else
			{
				ThrowImageNotFound(image, "Unable to apply image", imagePath);
			}
		}

		/// <summary>
		/// The error names the parent placeholder when there is one, since users see placeholders
		/// rather than their inner images. The method always throws after logging.
		/// </summary>
		private void ThrowImageNotFound(ImageItem imageItem, string message, string value)
		{
			var placeholderName = imageItem.ParentPlaceholder?.Name ?? imageItem.Name;

			_logger.Error($"Unable to apply image to item [{imageItem.Id}, {placeholderName}], message: {message}, value: {value}");

			throw new ItemDataImageNotFoundException(placeholderName, message, value);
		}

		/// <summary>
		/// Opacity is copied to the placeholder, to image content and to every top and bottom
		/// frame. Barcode content does not receive it here.
		/// </summary>
		private void ApplyOpacity(PlaceholderItem placeholder)
		{
			if (_itemData.Opacity == null)
			{
				return;
			}

			placeholder.Opacity = _itemData.Opacity.Value;
			if (placeholder.Content != null)
			{
				if (placeholder.Content is ImageItem image)
				{
					ApplyOpacity(image);
				}
			}

			if (placeholder.TopFrames != null)
			{
				foreach (var frame in placeholder.TopFrames)
				{
					ApplyOpacity(frame);
				}
			}

			if (placeholder.BottomFrames != null)
			{
				foreach (var frame in placeholder.BottomFrames)
				{
					ApplyOpacity(frame);
				}
			}
		}

		private void ApplyOpacity(Item item)
		{
			if (_itemData.Opacity == null)
			{
				return;
			}

			item.Opacity = _itemData.Opacity.Value;
		}

		private void ApplyBorderWidth(ShapeItem shape)
		{
			if (_itemData.BorderWidth == null)
			{
				return;
			}

			shape.BorderWidth = _itemData.BorderWidth.Value;
		}

		private void ApplyBorderColor(ShapeItem shape)
		{
			if (_itemData.BorderColor == null)
			{
				return;
			}

			shape.BorderColor = ColorUtils.ParseWebColor(_itemData.BorderColor);
		}

		private void ApplyBarcodeColor(BarcodeItem barcode)
		{
			if (_itemData.BarcodeColor == null)
			{
				return;
			}

			barcode.Color = ColorUtils.ParseWebColor(_itemData.BarcodeColor);
		}

		/// <summary>
		/// Scale ratios are target size over current source size, and half the size change is added
		/// as a translation. For example, 100x50 resized to 200x50 gives scale (2, 1) and
		/// translation (50, 0). Image content is resized to the same target, and frames are scaled
		/// by the placeholder's ratios.
		/// </summary>
		private void ApplySize(PlaceholderItem placeholder)
		{
			if (_itemData.Size == null)
			{
				return;
			}

			RectangleF sourceRect = placeholder.SourceRectangle;
			SizeF currentSize = sourceRect.Size;

			float scaleX = _itemData.Size.Width / currentSize.Width;
			float scaleY = _itemData.Size.Height / currentSize.Height;
			float dx = _itemData.Size.Width - currentSize.Width;
			float dy = _itemData.Size.Height - currentSize.Height;

			placeholder.Transform.Scale(scaleX, scaleY);
			placeholder.Transform.Translate(dx / 2f, dy / 2f);

			var image = placeholder.Content as ImageItem;
			if (image != null)
				ApplySize(image);

			if (placeholder.TopFrames != null)
			{
				foreach (var frame in placeholder.TopFrames)
				{
					ApplyFrameSize(frame, scaleX, scaleY);
				}
			}

			if (placeholder.BottomFrames != null)
			{
				foreach (var frame in placeholder.BottomFrames)
				{
					ApplyFrameSize(frame, scaleX, scaleY);
				}
			}
		}

		private void ApplySize(ShapeItem shape)
		{
			if (_itemData.Size == null)
			{
				return;
			}

			SizeF currentSize = shape.SourceRectangle.Size;

			float scaleX = _itemData.Size.Width / currentSize.Width;
			float scaleY = _itemData.Size.Height / currentSize.Height;
			float dx = _itemData.Size.Width - currentSize.Width;
			float dy = _itemData.Size.Height - currentSize.Height;

			shape.Transform.Scale(scaleX, scaleY);
			shape.Transform.Translate(dx / 2f, dy / 2f);
		}

		/// <summary>
		/// A frame keeps its own proportions relative to the placeholder. For example, a 120x60
		/// frame with ratios (2, 1) becomes 240x60 and is translated by (60, 0).
		/// </summary>
		private void ApplyFrameSize(ShapeItem shape, float sx, float sy)
		{
			SizeF currentSize = shape.SourceRectangle.Size;

			// Scaling is based on current frame's size but not on content.
			var newSize = new SizeF(currentSize.Width * sx, currentSize.Height * sy);
			float dx = newSize.Width - currentSize.Width;
			float dy = newSize.Height - currentSize.Height;

			shape.Transform.Scale(sx, sy);
			shape.Transform.Translate(dx / 2f, dy / 2f);
		}

		/// <summary>
		/// The shift is the distance from the source rectangle's corner to the target location. For
		/// example, source X 10 and target 40 give dx 30. Frames move by the same delta, while
		/// image content computes its own delta from its own source rectangle.
		/// </summary>
		private void ApplyLocation(PlaceholderItem placeholder)
		{
			if (_itemData.Location == null)
			{
				return;
			}

			RectangleF sourceRect = placeholder.SourceRectangle;

			float dx = _itemData.Location.Value.X - sourceRect.X;
			float dy = _itemData.Location.Value.Y - sourceRect.Y;

			placeholder.Transform.Translate(dx, dy);

			var image = placeholder.Content as ImageItem;
			if (image != null)
				ApplyLocation(image);

			if (placeholder.TopFrames != null)
			{
				foreach (var frame in placeholder.TopFrames)
				{
					ApplyFrameLocation(frame, dx, dy);
				}
			}

			if (placeholder.BottomFrames != null)
			{
				foreach (var frame in placeholder.BottomFrames)
				{
					ApplyFrameLocation(frame, dx, dy);
				}
			}
		}

		private void ApplyFrameLocation(ContentItem frame, float dx, float dy)
		{
			frame.Transform.Translate(dx, dy);
		}

		private void ApplyLocation(ShapeItem shape)
		{
			if (_itemData.Location == null)
			{
				return;
			}

			RectangleF sourceRect = shape.SourceRectangle;

			float dx = _itemData.Location.Value.X - sourceRect.X;
			float dy = _itemData.Location.Value.Y - sourceRect.Y;

			shape.Transform.Translate(dx, dy);
		}

		private void ApplyTextAlign(BaseTextItem textItem)
		{
			if (_itemData.TextAlignment == null)
			{
				return;
			}

			textItem.Alignment = _itemData.TextAlignment.Value;
		}

		private void ApplyTextVerticalAlign(BoundedTextItem boundedText)
		{
			if (_itemData.TextVerticalAlignment == null)
			{
				return;
			}

			boundedText.VerticalAlignment = _itemData.TextVerticalAlignment.Value;
		}

		/// <summary>
		/// FormattedText is used as-is when present and wins over Text. Plain Text is escaped only
		/// when it parses as valid XML, so markup-looking input is shown literally rather than read
		/// as formatting.
		/// </summary>
		private void ApplyText(BaseTextItem textItem)
		{
			if (_itemData.Text == null && _itemData.FormattedText == null)
			{
				return;
			}

			if (_itemData.FormattedText != null)
			{
				textItem.Text = _itemData.FormattedText;
			}
			else
			{
				var escapedText = _itemData.Text;
             
				if (escapedText != null)
				{
					//It is a temporary solution to preserve backward compatibility when Text property suddenly contains xml content
					if (TextUtils.IsValidXml(escapedText))
					{
						escapedText = XmlUtils.XmlEscape(escapedText);
					}

					textItem.Text = escapedText;
				}
			}
		}

		private void ApplyLeading(BaseTextItem textItem)
		{
			if (_itemData.Leading == null)
			{
				return;
			}

			textItem.Leading = _itemData.Leading.Value;
		}

		private void ApplyTracking(BaseTextItem textItem)
		{
			if (_itemData.Tracking == null)
			{
				return;
			}

			textItem.Tracking = _itemData.Tracking.Value;
		}

		private void ApplySourcePoint0(LineItem line)
		{
			if (_itemData.SourcePoint0 == null)
			{
				return;
			}

			line.SourcePoint0 = _itemData.SourcePoint0.Value;
		}

		private void ApplySourcePoint1(LineItem line)
		{
			if (_itemData.SourcePoint1 == null)
			{
				return;
			}

			line.SourcePoint1 = _itemData.SourcePoint1.Value;
		}

		/// <summary>
		/// Lets callers create a handler from an ItemData alone. The other constructor arguments
		/// must be supplied by whatever provides the delegate.
		/// </summary>
		public delegate ItemDataHandler Factory(ItemData itemData);
	}
}
