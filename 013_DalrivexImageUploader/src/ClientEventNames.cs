/*
 * Pairs each of eighteen enum members with a ClientMethod attribute whose string is the member
 * name with a lowercase first letter. For example, AfterPackageUpload carries
 * "afterPackageUpload", so the enum's own ToString output differs from that string in case.
 */
using System;

namespace Dalrivex.ImageUploader
{
    /// <summary>
    /// No member has an explicit value, so values run from 0 to 17 in declaration order; inserting
    /// or reordering members shifts the numbers of every member after the change.
    /// </summary>
    public enum ClientEventNames
    {
        [ClientMethod("afterPackageUpload")]
        AfterPackageUpload,

        [ClientMethod("afterSendRequest")]
        AfterSendRequest,

        [ClientMethod("afterUpload")]
        AfterUpload,

        [ClientMethod("beforePackageUpload")]
        BeforePackageUpload,

        [ClientMethod("beforeSendRequest")]
        BeforeSendRequest,

        [ClientMethod("beforeUpload")]
        BeforeUpload,

        [ClientMethod("error")]
        Error,

        [ClientMethod("folderChange")]
        FolderChange,

        [ClientMethod("imageEditorClose")]
        ImageEditorClose,

        [ClientMethod("imageRotated")]
        ImageRotated,

        [ClientMethod("initComplete")]
        InitComplete,

        [ClientMethod("preRender")]
        PreRender,

        [ClientMethod("progress")]
        Progress,

        [ClientMethod("restrictionFailed")]
        RestrictionFailed,

        [ClientMethod("selectionChange")]
        SelectionChange,

        [ClientMethod("trace")]
        Trace,

        [ClientMethod("uploadFileCountChange")]
        UploadFileCountChange,

        [ClientMethod("viewChange")]
        ViewChange
    }
}
