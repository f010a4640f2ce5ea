namespace Dalrivex.DesignAtoms.Convert
{
    /// <summary>
    /// Provides template parsing functionality.
    /// </summary>
    public interface ITemplateParser
    {
        /// <summary>
        /// Parses an IDML file.
        /// </summary>
        /// <param name="filename">Path the idml filename.</param>
        ConvertResult FromIdml(string filename);

        /// <summary>
        /// Parses Binary files (InDesign standard).
        /// </summary>
        /// <param name="filenames">Two paths of files to be parsed, 0 and 1 index position.</param>
        ConvertResult FromFiles(string[] filenames);

        /// <summary>
        /// Parses Binary files (InDesign standard).
        /// </summary>
        /// <param name="frontDesignFilename">Front side file.</param>
        /// <param name="backDesignFilename">Back size file.</param>
        ConvertResult FromFiles(string frontDesignFilename, string backDesignFilename);

        /// <summary>
        /// Parses a Binary file (InDesign standard).
        /// </summary>
        /// <param name="filename">Front side file.</param>
        ConvertResult FromFile(string filename);

        /// <summary>
        /// Parses a Template, based on a definition provided in json.
        /// </summary>
        /// <param name="definition">Definition to parse.</param>
        ConvertResult FromDefinition(SurfaceTemplate[] definition);

        /// <summary>
        /// Converts one surface definition instead of an array.
        /// </summary>
        SurfaceConvertResult SurfaceFromDefinition(SurfaceTemplate definition);

        /// <summary>
        /// Returns the file as a group item instead of a full result.
        /// </summary>
        GroupItemConvertResult ToGroupItem(string filename);

        GroupItemConvertResult ToGroupItem(SurfaceTemplate definition);
    }
}
