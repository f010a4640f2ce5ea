/*
 * Shared string values: container names, a custom-data folder name, a user key and two keywords
 * that end in a colon. They are static readonly rather than const, so callers read them at run
 * time instead of compiling them in.
 */
using System;

namespace Dalrivex.DesignAtoms.Model
{
    public static class Const
    {
        public static readonly String MainContainerName = "Main";
        public static readonly String StateCustomDataFolderName = "customData";

        public static readonly String BgContainerName = "Background";
        public static readonly String FgContainerName = "Foreground";
        public static readonly String MockupContainerName = "Mockup";
        public static readonly String SpineAndFoldingContainerName = "Spine&Folding";

        public static readonly String CustomUserKey = "__CustomUserKey";

        public static readonly String PublicImageKeyword = "public:";
        public static readonly String UserImageKeyword = "user:";
    }
}
