/*
 * Serializes a Matrix as a bare JSON array of its elements and rebuilds a Matrix from such an
 * array.
 */
using System;
using Dalrivex.GraphicsMill.Transforms;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class MatrixConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var matrix = (Matrix)value;
            if (matrix == null)
            {
                writer.WriteNull();
                return;
            }

            // A fresh serializer is used, so converters and settings of the calling serializer do
            // not affect how the float array is written.
            var jsonSerializer = new JsonSerializer();
            jsonSerializer.Serialize(writer, matrix.Elements);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var elements = serializer.Deserialize<float[]>(reader);
            // A JSON null yields a null Matrix.
            if (elements == null)
                return null;
            
            var matrix = new Matrix();
            // When the array length differs from the new matrix's element count, nothing is copied
            // and the matrix keeps its constructed values.
            if (matrix.Elements.Length == elements.Length)
            {
                for (int i = 0; i < elements.Length; i++)
                {
                    matrix.Elements[i] = elements[i];
                }
            }
            
            // To recalc some fields in matrix object.
            matrix.Rotate(0);
            return matrix;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Matrix);
        }
    }
}
