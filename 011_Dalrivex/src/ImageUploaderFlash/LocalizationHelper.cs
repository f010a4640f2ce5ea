using System.Collections.Generic;

namespace Dalrivex.ImageUploaderFlash
{
    /// <summary>
    /// Holds the built-in English texts for the LocDefaultValue keys of the settings classes.
    /// </summary>
    static class LocalizationHelper
    {
        /// <summary>
        /// Keys are the language code, an underscore and the message key, for example
        /// "en_topPane_orText". Filled once in the static constructor and only read afterwards.
        /// </summary>
        private static Dictionary<string, string> _resources;

        static LocalizationHelper()
        {
            _resources = new Dictionary<string, string>();

            _resources.Add("en_messages_cannotReadFile", "Cannot read file: {0}.");
            _resources.Add("en_messages_dimensionsTooLarge", "Dimensions of '{0}' are too large, the file wasn't added. Maximum allowed dimensions are {1}x{2} pixels.");
            _resources.Add("en_messages_dimensionsTooSmall", "Dimensions of '{0}' are too small, the file wasn't added. Minimum allowed dimensions are {1}x{2} pixels.");
            _resources.Add("en_messages_fileNameNotAllowed", "The file '{0}' cannot be selected. This file has an inadmissible name.");
            _resources.Add("en_messages_fileSizeTooSmall", "Size of '{0}' is too small to be added. Minimum allowed size is {1}.");
            _resources.Add("en_messages_filesNotAdded", "{0} files were not added due to restrictions of the site.");
            _resources.Add("en_messages_maxFileCountExceeded", "Not all files were added. Maximum file count is {0}.");
            _resources.Add("en_messages_maxFileSizeExceeded", "Size of '{0}' is too large to be added. Maximum allowed size is {1}.");
            _resources.Add("en_messages_maxTotalFileSizeExceeded", "Not all files were added. Maximum total file size ({0}) was exceeded.");
            _resources.Add("en_messages_memoryLimitReached", "Not all files were added. Memory limit reached.");
            _resources.Add("en_messages_previewNotAvailable", "Preview is not available");
            _resources.Add("en_messages_tooFewFiles", "Minimum file count to start upload is {0}.");
            _resources.Add("en_messages_tooManyFilesSelectedToOpen", "Too many files were selected to open. Select no more than {0} files.");
            _resources.Add("en_paneItem_descriptionEditorIconTooltip", "Edit description");
            _resources.Add("en_paneItem_imageTooltip", "{0}\n{1}, {3}, \nModified: {2}");
            _resources.Add("en_paneItem_itemTooltip", "{0}\n{1}, \nModified: {2}");
            _resources.Add("en_paneItem_removalIconTooltip", "Remove");
            _resources.Add("en_paneItem_rotationIconTooltip", "Rotate");
            _resources.Add("en_statusPane_dataUploadedText", "Data uploaded: {0} / {1}");
            _resources.Add("en_statusPane_filesPreparedText", "Files prepared: {0} / {1}");
            _resources.Add("en_statusPane_filesToUploadText", "Files to upload: {0}");
            _resources.Add("en_statusPane_filesUploadedText", "Files complete: {0} / {1}");
            _resources.Add("en_statusPane_noFilesToUploadText", "No files to upload");
            _resources.Add("en_statusPane_preparingText", "PREPARING...");
            _resources.Add("en_statusPane_sendingText", "UPLOADING...");
            _resources.Add("en_topPane_addFilesHyperlinkText", "Add more files");
            _resources.Add("en_topPane_clearAllHyperlinkText", "remove all files");
            _resources.Add("en_topPane_orText", "or");
            _resources.Add("en_topPane_titleText", "Files for upload");
            _resources.Add("en_topPane_viewComboBox", "['Tiles', 'Thumbnails', 'Icons']");
            _resources.Add("en_topPane_viewComboBoxText", "Change view:");
            _resources.Add("en_uploadErrorDialog_hideDetailsButtonText", "Hide Details");
            _resources.Add("en_uploadErrorDialog_message", "Not all files were uploaded successfully. If you see this message, contact web master.");
            _resources.Add("en_uploadErrorDialog_showDetailsButtonText", "Show Details");
            _resources.Add("en_uploadErrorDialog_title", "Upload Error");
            _resources.Add("en_uploadPane_addFilesButtonText", "+ Add more files");
            _resources.Add("en_uploadPane_dropFilesHereText", "Drop files here");
        }

        /// <summary>
        /// Returns the text for the key in the language; Default is English. A key without a text
        /// in that language is returned as it is.
        /// </summary>
        public static string GetString(Language language, string key)
        {
            string languageCode = language == Language.Default ? "en" : LanguageCodeAttribute.GetLanguageCode(language);

            string result;
            if (_resources.TryGetValue(languageCode + "_" + key, out result))
                return result;

            return key;
        }
    }
}
