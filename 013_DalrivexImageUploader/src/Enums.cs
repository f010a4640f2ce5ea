/*
 * Defines the uploader's option sets: interface language, file dialog style, pane layout, view and
 * sort, progress measure, resize quality, thumbnail client events and thumbnail fit. Language and
 * event members carry attributes pairing each with a string code or client name.
 */
using System;
using System.ComponentModel.Design;

namespace Dalrivex.ImageUploader
{
	public enum Language
	{
		/// <summary>
		/// Only member without a LanguageCode attribute.
		/// </summary>
		Default,
		[LanguageCode("cs")]
		Czech,
		[LanguageCode("nl")]
		Dutch,
		[LanguageCode("en")]
		English,
		[LanguageCode("fr")]
		French,
		[LanguageCode("de")]
		German,
		[LanguageCode("he")]
		Hebrew,
		[LanguageCode("it")]
		Italian,
		[LanguageCode("ja")]
		Japanese,
		[LanguageCode("ko")]
		Korean,
		[LanguageCode("no")]
		Norwegian,
		[LanguageCode("ru")]
		Russian,
		[LanguageCode("zh_cn")]
		SimplifiedChinese,
		[LanguageCode("es")]
		Spanish,
		[LanguageCode("sv")]
		Swedish,
		[LanguageCode("zh_tw")]
		TraditionalChinese,
		[LanguageCode("tr")]
		Turkish
	}
	public enum OpenFileDialogMode
	{
		Standard,
		MacOSNative
	}
	public enum PaneSortMode
	{
		/// <summary>
		/// Numbering starts at 1, so zero, the default value, names no member.
		/// </summary>
		Name = 1,
		Size,
		Type,
		Modified,
		Path,
		Dimensions,
		Unsorted
	}
	public enum PaneLayoutMode
	{
		OnePane,
		ThreePanes
	}
	public enum PaneViewMode
	{
		Thumbnails,
		Tiles,
		Details,
		List
	}
	public enum ProgressBytesMode
	{
		ByPackageSize,
		BySourceSize,
		ByTotalSize,
		ByFileCount
	}
	public enum ResizeQuality
	{
		Low,
		Medium,
		High
	}
	public enum ThumbnailClientEventNames
	{
		[ClientMethod("click")]
		Click,
		[ClientMethod("initComplete")]
		InitComplete,
		[ClientMethod("preRender")]
		PreRender
	}
	public enum ThumbnailFitMode
	{
		/// <summary>
		/// Also starts at 1, leaving zero unnamed.
		/// </summary>
		Fit = 1,
		Width,
		Height,
		ActualSize,
		OrientationalFit
	}
}
