/*
 * Runs an external executable, configured per file format, to convert an input file, and reports
 * which inputs such an executable exists for. The format is recognised from the content through
 * GraphicsMill's ImageReader. For paths, the file extension is used when the content is not
 * recognised. The format is matched case-insensitively against the configured converters, and the
 * first converter configured for it is used. The converter's argument template gets %INPUT% and
 * %OUTPUT% replaced with quoted paths. The process then runs under the converter's timeout, and
 * the path of a new temp output file is returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.ConvertersConfig;
using Dalrivex.GraphicsMill.Codecs;
using NLog;

namespace Dalrivex.DesignAtoms.Common.ExternalConverter
{
    public class ExternalConverter : IExternalConverter
    {
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Maps a format name to its converters in configuration order, ignoring case. Only the
        /// first converter of each list is ever used.
        /// </summary>
        private readonly Dictionary<string, List<ConverterElement>> _converters;
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public ExternalConverter(IConfiguration configuration)
        {
            _configuration = configuration;

            _converters = new Dictionary<string, List<ConverterElement>>(StringComparer.InvariantCultureIgnoreCase);

            var converters = configuration.Converters;
            if (converters != null)
            {
                foreach (ConverterElement converterElement in converters)
                {
                    // Entries with the same format are grouped under one key.
                    if (!_converters.ContainsKey(converterElement.Format))
                    {
                        _converters.Add(converterElement.Format, new List<ConverterElement>());
                    }

                    _converters[converterElement.Format].Add(converterElement);
                }
            }
        }

        public bool CanConvert(Stream data)
        {
            var format         = GetFormat(data);
            var preparedFormat = GetConverter(format);

            return preparedFormat != null;
        }

        public bool CanConvert(string path)
        {
            var format         = GetFormat(path);
            // The path overload of GetFormat can return null, so it is checked here because
            // GetConverter throws on null.
            var preparedFormat = format != null ? GetConverter(format) : null;

            return preparedFormat != null;
        }

        public bool CanConvertFormat(string extension)
        {
            // A leading dot is stripped first, so ".Eps" and "eps" match the same configured
            // format.
            var preparedFormat = GetConverter(extension);

            return preparedFormat != null;
        }

        public string Convert(Stream data)
        {
            var format = GetFormat(data);

            if (format == null)
            {
                _logger.Warn("Converter: Unable to convert unknown format.");
                return null;
            }

            ConverterElement converter = GetConverter(format);
            if (converter == null)
            {
                _logger.Warn("Converter for " + format + " is not defined. Skipping conversion.");

                return null;
            }

            // The stream is copied to a temp file because the process is given a file path. That
            // input copy is deleted in finally whether conversion succeeds or throws. The returned
            // output file is left for the caller.
            var tempFilePath = FsUtils.GetTempFilePath(_configuration.TempDirectory, ".tmp");

            try
            {
                using (var outputStream = File.OpenWrite(tempFilePath))
                {
                    data.CopyTo(outputStream);
                }

                return Convert(tempFilePath, converter);
            }
            finally
            {
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        private ConverterElement GetConverter(string format)
        {
            if (format == null)
            {
                // A null format throws ArgumentException rather than reporting no converter.
                throw new ArgumentException("format");
            }

            if (format.StartsWith("."))
            {
                format = format.Substring(1);
            }

            if (!_converters.ContainsKey(format))
            {
                return null;
            }

            return _converters[format].First();
        }

        /// <summary>
        /// Unlike the path overload, this never returns null: an unrecognised stream gives the
        /// enum's name, which is then looked up like any other format.
        /// </summary>
        private string GetFormat(Stream data)
        {
            return ImageReader.RecognizeFormat(data).ToString();
        }

        private string GetFormat(string path)
        {
            FileFormat fileFormat = ImageReader.RecognizeFormat(path);
            if (fileFormat != FileFormat.Unknown)
            {
                return fileFormat.ToString();
            }

            // For example, "scan.Eps" with unrecognised content gives "Eps". A path without an
            // extension gets an empty extension from Path.GetExtension and returns null.
            var extension = Path.GetExtension(path);
            if (extension != null && extension.StartsWith("."))
            {
                return extension.Substring(1);
            }

            return null;
        }

        private string Convert(string path, ConverterElement converter)
        {
            try
            {
                // The converter is expected to write to this path. This method does not check that
                // the file was created.
                var outputPath = FsUtils.GetTempFilePath(_configuration.TempDirectory, ".tmp");

                var args = GetArgs(converter.Arguments, path, outputPath);

                _logger.Info("Starting " + converter.Format + " conversion\n\r" +
                             "  executable: " + converter.Executable + "\n\r" +
                             "  args: " + args);

                var processStartInfo = new ProcessStartInfo(converter.Executable, args)
                                       {
                                           RedirectStandardOutput = true,
                                           UseShellExecute        = false,
                                           RedirectStandardError  = true
                                       };

                using (var process = Process.Start(processStartInfo))
                {
                    if (process == null)
                    {
                        _logger.Error("Converter: Unable to start conversion (process is null)");
                        throw new InvalidOperationException("Unable to start conversion");
                    }

                    // Both redirected streams start draining before the wait, so a process that
                    // fills either pipe cannot stall while this thread waits for it to exit.
                    var standardOutput = process.StandardOutput.ReadToEndAsync();
                    var standardError  = process.StandardError.ReadToEndAsync();

                    // TimeOut is in seconds. For example, 30 waits up to 30000 ms.
                    process.WaitForExit(1000 * converter.TimeOut);

                    if (!process.HasExited)
                    {
                        // A process still running after the timeout is killed, and the call fails
                        // instead of returning a partial output path.
                        process.Kill();
                        _logger.Error(string.Format("Converter process did not exit during {0} sec timeout", converter.TimeOut));
                        throw new InvalidOperationException(string.Format("Converter process did not exit during {0} sec timeout", converter.TimeOut));
                    }

                    if (process.ExitCode != 0)
                    {
                        var errorMessage = string.Format("Converter: conversion failed with code: {0}", process.ExitCode);
                        // The error text is logged, but only the exit code goes into the thrown
                        // exception.
                        _logger.Error(errorMessage + Environment.NewLine + standardError.Result);
                        throw new InvalidOperationException(errorMessage);
                    }

                    if (processStartInfo.RedirectStandardOutput)
                    {
                        _logger.Info("Converter: output\n\r" +
                                     standardOutput.Result);
                    }

                    _logger.Info("Converter: conversion done");

                    return outputPath;
                }
            }
            catch (Exception e)
            {
                // Logs the exception and rethrows it with its original stack trace.
                _logger.Error(e, "Converter: conversion exception");
                throw;
            }
        }

        /// <summary>
        /// Works on the caller's file directly, with no temp copy. Returns null when the format
        /// cannot be determined or has no converter.
        /// </summary>
        public string Convert(string path)
        {
            string format = GetFormat(path);

            if (format == null)
            {
                _logger.Warn("Converter: Unable to convert unknown format.");
                return null;
            }

            ConverterElement converter = GetConverter(format);
            if (converter == null)
            {
                _logger.Warn("Converter for " + format + " is not defined. Skipping conversion.");

                return null;
            }

            return Convert(path, converter);
        }

        private static string GetArgs(string args, string input, string output)
        {
            // Every occurrence is replaced. For example, "-i %INPUT% -o %OUTPUT%" with in.eps and
            // out.tmp gives -i "in.eps" -o "out.tmp".
            return args.Replace("%INPUT%", QuoteArgument(input)).Replace("%OUTPUT%", QuoteArgument(output));
        }

        private static string QuoteArgument(string value)
        {
            // Null becomes an empty quoted string, and embedded quotes are backslash-escaped, so
            // a"b becomes "a\"b".
            return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
        }
    }
}
