/*
 * Storage contract: Put takes a file name and returns a string, and Get opens a stream for a given
 * URI string.
 */
using System;
using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.GraphicsMill;
using System.IO;
using Dalrivex.Svg;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Svg {
    public interface IFileStorage {

        String Put(String fileName);

        Stream Get(String uri);

    }
}
