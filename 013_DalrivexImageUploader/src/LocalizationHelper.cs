/*
 * Builds, once per application domain, a table that maps fixed keys to built-in English
 * user-interface strings for the uploader's dialogs, context menu, panes, install prompts and
 * error messages. The static constructor fills the table before the class is first used, so any
 * static member of this partial class that reads _resources finds every entry already present.
 * Values are stored verbatim, including bracketed tokens such as [name], HTML fragments, escaped
 * quotes and deliberate leading or trailing spaces.
 */
using System.Collections.Generic;

namespace Dalrivex.ImageUploader
{
    static partial class LocalizationHelper
    {
        /// <summary>
        /// Created and filled in the static constructor, so it is non-null before any other static
        /// member of the class runs. It uses the default string comparer, which is ordinal and
        /// case-sensitive, so "en_Messages_serverError" would not match "en_messages_serverError".
        /// </summary>
        static Dictionary<string, string> _resources;

        /// <summary>
        /// Fills the lookup with the built-in English texts for the LocDefaultValue keys. Keys
        /// are the language code, an underscore and the message key.
        /// </summary>
        static LocalizationHelper()
        {
            // The dictionary must exist before the first Add below; an Add placed ahead of this
            // line would throw a NullReferenceException inside the static constructor.
            _resources = new Dictionary<string, string>();

            // Keys with no middle part carry a double underscore, as in "en__uploadButtonText",
            // and a lookup must use that exact spelling. Add throws ArgumentException on a
            // repeated key, so listing any key twice would make the static constructor fail and
            // every later use of the class throw TypeInitializationException.
            _resources.Add("en__cancelUploadButtonText", "Cancel");
            _resources.Add("en__loadingFolderContentText", "Loading content...");
            _resources.Add("en__uploadButtonText", "Upload");
            // Equal texts such as "Cancel" are separate entries under separate keys, so changing
            // the value for one dialog leaves the others unchanged.
            _resources.Add("en_addFilesProgressDialog_cancelButtonText", "Cancel");
            // The \" escapes put literal double quotes into the stored text, giving Processing
            // file: "[currentFileName]"; the bracketed token is kept as written and is not filled
            // in here.
            _resources.Add("en_addFilesProgressDialog_currentFileText", "Processing file: \"[currentFileName]\"");
            _resources.Add("en_addFilesProgressDialog_titleText", "Adding files to upload queue");
            _resources.Add("en_addFilesProgressDialog_totalFilesText", "Total files processed: [totalFiles]");
            _resources.Add("en_addFilesProgressDialog_waitText", "Please wait, it may take some time...");
            _resources.Add("en_authenticationDialog_cancelButtonText", "Cancel");
            _resources.Add("en_authenticationDialog_loginText", "Login:");
            _resources.Add("en_authenticationDialog_okButtonText", "OK");
            _resources.Add("en_authenticationDialog_passwordText", "Password:");
            _resources.Add("en_authenticationDialog_realmText", "Realm:");
            // The [name] token is part of the stored text; any code that replaces it must match
            // the exact bracketed spelling.
            _resources.Add("en_authenticationDialog_text", "Connecting to [name]");
            _resources.Add("en_contextMenu_addFilesText", "Add files...");
            _resources.Add("en_contextMenu_addFolderText", "Add folder...");
            _resources.Add("en_contextMenu_arrangeByDimensionsText", "Dimensions");
            _resources.Add("en_contextMenu_arrangeByModifiedText", "Date modified");
            _resources.Add("en_contextMenu_arrangeByNameText", "Name");
            _resources.Add("en_contextMenu_arrangeByPathText", "Path");
            _resources.Add("en_contextMenu_arrangeBySizeText", "Size");
            _resources.Add("en_contextMenu_arrangeByText", "Sort by");
            _resources.Add("en_contextMenu_arrangeByTypeText", "Type");
            _resources.Add("en_contextMenu_checkAllText", "Check all");
            _resources.Add("en_contextMenu_checkText", "Check");
            _resources.Add("en_contextMenu_detailsViewText", "Details");
            _resources.Add("en_contextMenu_editDescriptionText", "Edit description...");
            _resources.Add("en_contextMenu_editText", "Edit image...");
            _resources.Add("en_contextMenu_listViewText", "List");
            _resources.Add("en_contextMenu_navigateToFolderText", "Navigate to folder");
            _resources.Add("en_contextMenu_openText", "Open");
            _resources.Add("en_contextMenu_pasteText", "Paste");
            _resources.Add("en_contextMenu_removeAllText", "Remove all");
            _resources.Add("en_contextMenu_removeText", "Remove");
            _resources.Add("en_contextMenu_thumbnailsViewText", "Thumbnails");
            _resources.Add("en_contextMenu_tilesViewText", "Tiles");
            _resources.Add("en_contextMenu_uncheckAllText", "Uncheck all");
            _resources.Add("en_contextMenu_uncheckText", "Uncheck");
            _resources.Add("en_deleteFilesDialog_message", "Are you sure you want to permanently delete uploaded items?");
            _resources.Add("en_deleteFilesDialog_titleText", "Delete File");
            _resources.Add("en_descriptionEditor_cancelHyperlinkText", "Cancel");
            // The leading space belongs to the value and is returned by an exact lookup; trimming
            // it changes the returned text.
            _resources.Add("en_descriptionEditor_orEscLabelText", " or press ESC");
            _resources.Add("en_descriptionEditor_saveButtonText", "Save");
            _resources.Add("en_detailsViewColumns_dimensionsText", "Dimensions");
            _resources.Add("en_detailsViewColumns_fileNameText", "Name");
            _resources.Add("en_detailsViewColumns_fileSizeText", "Size");
            _resources.Add("en_detailsViewColumns_fileTypeText", "Type");
            _resources.Add("en_detailsViewColumns_infoText", "Info");
            _resources.Add("en_detailsViewColumns_lastModifiedText", "Date modified");
            // The trailing space is stored as part of the value in the same way.
            _resources.Add("en_folderPane_filterHintText", "Search ");
            // [count] appears literally in the value; the stored text never holds an actual
            // number.
            _resources.Add("en_folderPane_headerText", "[count] file(s) selected for upload");
            _resources.Add("en_imageEditor_cancelButtonText", "Cancel");
            _resources.Add("en_imageEditor_cancelCropButtonText", "Cancel crop");
            _resources.Add("en_imageEditor_cropButtonText", "Crop");
            _resources.Add("en_imageEditor_descriptionHintText", "Type description here...");
            _resources.Add("en_imageEditor_rotateButtonText", "Rotate");
            _resources.Add("en_imageEditor_saveButtonText", "Save");
            // The install-prompt entries hold HTML fragments with <p> and <b> tags as plain
            // strings; the dictionary does no encoding, so the markup comes back intact. Each
            // browser case has its own key even where the text is identical.
            _resources.Add("en_ip__IE6XPSP2InstructionsHtml", "<p>To install the uploader, click the Information Bar above the page and choose <b>Install ActiveX Control</b>.</p>");
            _resources.Add("en_ip__IE6XPSP2ProgressHtml", "<p>The uploader is being installed. Please wait...</p>");
            _resources.Add("en_ip__IE7InstructionsHtml", "<p>To install the uploader, click the Information Bar above the page and choose <b>Install ActiveX Control</b>.</p>");
            _resources.Add("en_ip__IE7ProgressHtml", "<p>The uploader is being installed. Please wait...</p>");
            _resources.Add("en_ip__IE8InstructionsHtml", "<p>To install the uploader, click the Information Bar above the page and choose <b>Install This Add-on</b>.</p>");
            _resources.Add("en_ip__IE8ProgressHtml", "<p>The uploader is being installed. Please wait...</p>");
            _resources.Add("en_ip__IE9InstructionsHtml", "<p>To install the uploader, click <b>Install</b> in the notification bar at the bottom of the page.</p>");
            _resources.Add("en_ip__IE9ProgressHtml", "<p>The uploader is being installed. Please wait...</p>");
            _resources.Add("en_ip__beforeIE6XPSP2InstructionsHtml", "<p>To install the uploader, click <b>Yes</b> in the security warning dialog.</p>");
            _resources.Add("en_ip__beforeIE6XPSP2ProgressHtml", "<p>The uploader is being installed. Please wait...</p>");
            _resources.Add("en_ip__chromeProgressHtml", "<p>The uploader is being loaded. If the browser asks for permission, allow the plug-in to run.</p>");
            _resources.Add("en_ip__commonHtml", "<p>The uploader needs a browser add-on. It is installed once and then loads with the page.</p>");
            _resources.Add("en_ip__progressHtml", "<p>Loading the uploader. Please wait...</p>");
            // Unlike the other install entries, this value has no HTML markup and its key has no
            // Html suffix.
            _resources.Add("en_ip__updateInstructions", "You need to update the uploader. Follow the instructions below.");
            _resources.Add("en_messages_cmykImagesNotAllowed", "CMYK images are not allowed.");
            _resources.Add("en_messages_deletingFilesError", "The file \"[name]\" cannot be deleted.");
            _resources.Add("en_messages_dimensionsTooLarge", "The image \"[name]\" is too large to be selected.");
            _resources.Add("en_messages_dimensionsTooSmall", "The image \"[name]\" is too small to be selected.");
            _resources.Add("en_messages_fileNameNotAllowed", "The file \"[name]\" cannot be selected. This file has an inadmissible name.");
            _resources.Add("en_messages_fileSizeTooSmall", "The file \"[name]\" cannot be selected. This file size is smaller than the limit.");
            _resources.Add("en_messages_filesNotAdded", "[count] files were not added due to restrictions.");
            // [limit] is the only token in this message; the total-size message below wraps the
            // same token in parentheses.
            _resources.Add("en_messages_maxFileCountExceeded", "Not all files were added. You are allowed to upload no more than [limit] file(s).");
            _resources.Add("en_messages_maxFileSizeExceeded", "The file \"[name]\" cannot be selected. This file size exceeds the limit.");
            _resources.Add("en_messages_maxTotalFileSizeExceeded", "Not all files were added. The maximum total file size ([limit]) was exceeded.");
            _resources.Add("en_messages_noFileSystemAccessInSafari", "The browser does not let the uploader read local files. Allow the plug-in to run in unsafe mode for this site.");
            _resources.Add("en_messages_noResponseFromServer", "No response from the server.");
            _resources.Add("en_messages_serverError", "Some server-side error occurred. If you see this message, contact your web master.");
            _resources.Add("en_messages_serverNotFound", "The server or proxy [name] cannot be found.");
            _resources.Add("en_messages_unexpectedError", "The uploader encountered a problem. If you see this message, contact your web master.");
            _resources.Add("en_messages_uploadCancelled", "Upload is cancelled.");
            _resources.Add("en_messages_uploadCompleted", "Upload complete.");
            _resources.Add("en_messages_uploadFailed", "Upload failed (the connection was interrupted).");
            _resources.Add("en_paneItem_descriptionEditorIconTooltip", "Edit description");
            _resources.Add("en_paneItem_imageCroppedIconTooltip", "The image is cropped.");
            _resources.Add("en_paneItem_imageEditorIconTooltip", "Preview / edit image");
            _resources.Add("en_paneItem_removalIconTooltip", "Remove");
            _resources.Add("en_paneItem_rotationIconTooltip", "Rotate");
            _resources.Add("en_statusPane_clearAllHyperlinkText", "clear all");
            _resources.Add("en_statusPane_filesToUploadText", "Files selected to upload: [count]");
            _resources.Add("en_statusPane_noFilesToUploadText", "No files to upload");
            // The token is followed by a literal percent sign, so if [percents] were replaced with
            // 42 the text would read "Uploading (42%)...".
            _resources.Add("en_statusPane_progressBarText", "Uploading ([percents]%)...");
            _resources.Add("en_treePane_titleText", "Folders");
            _resources.Add("en_treePane_unixFileSystemRootText", "Filesystem");
            _resources.Add("en_treePane_unixHomeDirectoryText", "Home Folder");
            // The Mac and non-Mac variants differ only in Cmd versus Ctrl; both are stored, so a
            // lookup of either key succeeds.
            _resources.Add("en_uploadPane_dropFilesHereMacText", "Drop files here or press Cmd+V");
            _resources.Add("en_uploadPane_dropFilesHereText", "Drop files here or press Ctrl+V");
            _resources.Add("en_uploadProgressDialog_cancelUploadButtonText", "Cancel");
            // Two tokens, [current] and [total], sit in one template; unit words such as hours or
            // minutes are separate entries below rather than part of this text.
            _resources.Add("en_uploadProgressDialog_estimationText", "Estimated remaining time: [current] of [total]");
            _resources.Add("en_uploadProgressDialog_hideButtonText", "Hide");
            // Unit words for time and size (hours, minutes, seconds, KB, MB) are stored on their
            // own and contain no tokens.
            _resources.Add("en_uploadProgressDialog_hoursText", "hours");
            // Four tokens share this template; if they were replaced with 3, 10, 1.2 MB and 4 MB,
            // the text would read "Files uploaded: 3/10 (1.2 MB of 4 MB)".
            _resources.Add("en_uploadProgressDialog_infoText", "Files uploaded: [files]/[totalFiles] ([bytes] of [totalBytes])");
            _resources.Add("en_uploadProgressDialog_kilobytesText", "KB");
            _resources.Add("en_uploadProgressDialog_megabytesText", "MB");
            _resources.Add("en_uploadProgressDialog_minutesText", "minutes");
            _resources.Add("en_uploadProgressDialog_preparingText", "Preparing files for upload...");
            _resources.Add("en_uploadProgressDialog_reconnectionText", "Reconnecting...");
            _resources.Add("en_uploadProgressDialog_secondsText", "seconds");
            // Only keys starting with "en" are added, so a key with any other language prefix is
            // absent; reading a missing key through the Dictionary indexer throws
            // KeyNotFoundException, while TryGetValue returns false.
            _resources.Add("en_uploadProgressDialog_titleText", "Uploading files");
        }
    }
}
