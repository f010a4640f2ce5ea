/*
 * Supplies the uploader's built-in English and Russian texts from one in-memory table. The static
 * constructor fills a dictionary once, before first use, with keys of the form language code,
 * underscore, text key. GetString turns a Language value into that code, builds the same composite
 * key and looks it up. The text keys match the LocDefaultValue keys on the settings classes, such
 * as listView_itemToolTip. A missing entry yields the key itself rather than an error.
 */
using System.Collections.Generic;

namespace Dalrivex.Uploader
{
	static class LocalizationHelper
	{
		/// <summary>
		/// Uses the default case-sensitive string comparer, so 'en_topPanel_orLabel' and
		/// 'en_TopPanel_orLabel' are different keys. Only the static constructor writes to it;
		/// GetString only reads.
		/// </summary>
		private static Dictionary<string, string> _resources;

		static LocalizationHelper()
		{
			// Add throws on a duplicate key, which would make the type initializer fail and every
			// later use of LocalizationHelper throw TypeInitializationException, so each composite
			// key may appear once.
			_resources = new Dictionary<string, string>();

			// Each text key appears once with the en prefix here and once with the ru prefix
			// below, in the same order. A key added only here gives Russian callers the raw key,
			// since GetString does not fall back to English.
			_resources.Add("en_commonDialog_cancelButton", "Cancel");
			_resources.Add("en_commonDialog_okButton", "OK");
			_resources.Add("en_imagePreviewWindow_closePreviewToolTip", "Click to close");
			_resources.Add("en_listView_addFilesButton", "+ Add more files");
			_resources.Add("en_listView_descriptionIconToolTip", "Edit description");
			// Placeholders {0}, {1} and {3} appear before {2}; the number, not the position,
			// decides which argument fills each slot.
			_resources.Add("en_listView_imageToolTip", "{0}\n{1}, {3}, \nModified: {2}");
			_resources.Add("en_listView_itemToolTip", "{0}\n{1}, \nModified: {2}");
			_resources.Add("en_listView_removeIconToolTip", "Remove");
			_resources.Add("en_listView_rotateIconToolTip", "Rotate");
			_resources.Add("en_messages_cannotReadFileError", "Cannot read file: {0}.");
			_resources.Add("en_messages_fileTooLargeError", "Size of '{0}' is too large to be added. Maximum allowed size is {1}.");
			_resources.Add("en_messages_fileTooSmallError", "Size of '{0}' is too small to be added. Minimum allowed size is {1}.");
			_resources.Add("en_messages_imageWidthTooLargeError", "Width of '{0}' is too large, the file wasn't added. Allowed maximum is {1} pixels.");
			_resources.Add("en_messages_imageHeightTooLargeError", "Height of '{0}' is too large, the file wasn't added. Allowed maximum is {1} pixels.");
			_resources.Add("en_messages_imageWidthTooSmallError", "Width of '{0}' is too small, the file wasn't added. Allowed minimum is {1} pixels.");
			_resources.Add("en_messages_imageHeightTooSmallError", "Height of '{0}' is too small, the file wasn't added. Allowed minimum is {1} pixels.");
			_resources.Add("en_messages_notAllFilesWereAddedError", "{0} files were not added due to restrictions of the site.");
			_resources.Add("en_messages_previewNotAvailableError", "Preview is not available");
			_resources.Add("en_messages_tooFewFilesError", "Minimum file count to start upload is {0}.");
			_resources.Add("en_messages_tooManyFilesError", "Not all files were added. Maximum file count is {0}.");
			_resources.Add("en_messages_totalFileSizeTooLargeError", "Not all files were added. Maximum total file size ({0}) was exceeded.");
			_resources.Add("en_statusPanel_dataUploadedLabel", "Data uploaded: {0} / {1}");
			_resources.Add("en_statusPanel_filesPreparedLabel", "Files prepared: {0} / {1}");
			_resources.Add("en_statusPanel_filesUploadedLabel", "Files complete: {0} / {1}");
			_resources.Add("en_statusPanel_preparingLabel", "PREPARING...");
			_resources.Add("en_statusPanel_sendButton", "Send");
			_resources.Add("en_statusPanel_sendingLabel", "UPLOADING...");
			_resources.Add("en_statusPanel_stopButton", "Stop!");
			// This text carries HTML font markup around its caption, not plain text.
			_resources.Add("en_statusPanel_totalFilesLabel", "<font color=\"#7a7a7a\">Total files:</font> {0}");
			_resources.Add("en_topPanel_addFilesLink", "Add more files");
			_resources.Add("en_topPanel_orLabel", "or");
			_resources.Add("en_topPanel_removeAllFilesLink", "remove all files");
			_resources.Add("en_topPanel_titleLabel", "Files for upload");
			// Written as an array literal of three quoted labels, matching the JsArray kind on
			// TopPanel.ViewComboBox, which names this key.
			_resources.Add("en_topPanel_viewComboBox", "['Tiles', 'Thumbnails', 'Icons']");
			_resources.Add("en_topPanel_viewComboBoxLabel", "Change view:");
			_resources.Add("en_uploadErrorDialog_hideDetails", "Hide Details");
			_resources.Add("en_uploadErrorDialog_message", "Not all files were uploaded successfully. If you see this message, contact web master.");
			_resources.Add("en_uploadErrorDialog_showDetails", "Show Details");
			_resources.Add("en_uploadErrorDialog_title", "Upload Error");

			_resources.Add("ru_commonDialog_cancelButton", "Отмена");
			_resources.Add("ru_commonDialog_okButton", "OK");
			_resources.Add("ru_imagePreviewWindow_closePreviewToolTip", "Кликните, чтобы закрыть.");
			_resources.Add("ru_listView_addFilesButton", "Добавить изображения");
			_resources.Add("ru_listView_descriptionIconToolTip", "Изменить описание");
			_resources.Add("ru_listView_imageToolTip", "{0}\n{1}, {3}, \nДата: {2}");
			_resources.Add("ru_listView_itemToolTip", "{0}\n{1}, \nДата: {2}");
			_resources.Add("ru_listView_removeIconToolTip", "Убрать");
			_resources.Add("ru_listView_rotateIconToolTip", "Повернуть");
			_resources.Add("ru_messages_cannotReadFileError", "Файл {0} недоступен.");
			_resources.Add("ru_messages_fileTooLargeError", "Файл {0} не может быть выбран для загрузки. Размер файла первышает {1}.");
			_resources.Add("ru_messages_fileTooSmallError", "Файл {0} не может быть выбран для загрузки. Размер файла меньше допустимого значения ({1}).");
			_resources.Add("ru_messages_imageWidthTooLargeError", "Изображение {0} не может быть выбрано для загрузки. Ширина изображения должна быть меньше {1} пикселей.");
			_resources.Add("ru_messages_imageHeightTooLargeError", "Изображение {0} не может быть выбрано для загрузки. Высота изображения должна быть меньше {1} пикселей.");
			_resources.Add("ru_messages_imageWidthTooSmallError", "Изображение {0} не может быть выбрано для загрузки. Ширина изображения должна быть больше {1} пикселей.");
			_resources.Add("ru_messages_imageHeightTooSmallError", "Изображение {0} не может быть выбрано для загрузки. Высота изображения должна быть больше {1} пикселей.");
			_resources.Add("ru_messages_notAllFilesWereAddedError", "Не все файлы были добавлены. Файлов пропущено: {0}.");
			_resources.Add("ru_messages_previewNotAvailableError", "Предпросмотр недоступен");
			_resources.Add("ru_messages_tooFewFilesError", "Необходимо выбрать не менее {0} файлов для загрузки.");
			_resources.Add("ru_messages_tooManyFilesError", "Не все файлы были добавлены. Максимальное количество файлов для загрузки: {0}.");
			_resources.Add("ru_messages_totalFileSizeTooLargeError", "Не все файлы были добавлены. Максимальный общий размер файлов: {0}.");
			// The Russian progress labels use only {0}, where the English ones use {0} and {1}.
			_resources.Add("ru_statusPanel_dataUploadedLabel", "Отправлено: {0}");
			_resources.Add("ru_statusPanel_filesPreparedLabel", "Подготовлено: {0}");
			_resources.Add("ru_statusPanel_filesUploadedLabel", "Загружено: {0}");
			_resources.Add("ru_statusPanel_preparingLabel", "Подготовка к отправке");
			_resources.Add("ru_statusPanel_sendButton", "Отправить");
			_resources.Add("ru_statusPanel_sendingLabel", "Отправка");
			_resources.Add("ru_statusPanel_stopButton", "Отмена");
			_resources.Add("ru_statusPanel_totalFilesLabel", "Выбрано изображений: {0}");
			_resources.Add("ru_topPanel_addFilesLink", "Добавить изображения");
			_resources.Add("ru_topPanel_orLabel", "или");
			_resources.Add("ru_topPanel_removeAllFilesLink", "Убрать все изображения");
			_resources.Add("ru_topPanel_titleLabel", "Выбор изображений для загрузки");
			_resources.Add("ru_topPanel_viewComboBox", "['Детальный', 'Эскизы', 'Список файлов']");
			_resources.Add("ru_topPanel_viewComboBoxLabel", "Вид:");
			_resources.Add("ru_uploadErrorDialog_hideDetails", "Скрыть...");
			_resources.Add("ru_uploadErrorDialog_message", "Произошла ошибка во время загрузки. Если вы видите это сообщение, обратитесь к веб мастеру.");
			_resources.Add("ru_uploadErrorDialog_showDetails", "Показать...");
			_resources.Add("ru_uploadErrorDialog_title", "Ошибка при загрузке");
		}

		/// <summary>
		/// Example: GetString(Language.Russian, "topPanel_orLabel") builds "ru_topPanel_orLabel"
		/// and returns "или". GetString(Language.English, "unknown") finds nothing and returns
		/// "unknown". A null key becomes "en_" or "ru_" after concatenation, is not found, and null
		/// is returned.
		/// </summary>
		public static string GetString(Language language, string key)
		{
			string languageString;
			// Language.Default and any value not listed fall through to English, so an unexpected
			// enum value never throws here.
			switch (language)
			{
				case (Language.Russian):
					languageString = "ru";
					break;
				case (Language.English):
					languageString = "en";
					break;
				case (Language.Default):
				default:
					languageString = "en";
					break;
			}

			string result;
			// The composite key is rebuilt on every call; nothing is cached.
			bool found = _resources.TryGetValue(languageString + "_" + key, out result);

			if (found)
			{
				return result;
			}
			else
			{
				// Returning the key keeps a missing text visible as its key instead of an empty
				// string or an exception.
				return key;
			}
		}
	}
}
