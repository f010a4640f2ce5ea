/*
 * Holds a plain list of product definition entries, each pairing a definition object with its JSON
 * text and a state id; the collection adds nothing to List behavior.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dalrivex.DesignEditor.Code.Model
{
    public class ProductDefinitionsItem
    {
        public Dalrivex.DesignEditor.Code.IframeApiModel.ProductDefinition ProductDefinition { get; set; }
        public string ProductDefinitionJson { get; set; }
        public string StateId { get; set; }
    }

    public class ProductDefinitionsCollection : List<ProductDefinitionsItem>
    {
    }
}
