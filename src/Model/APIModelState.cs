/*
 * Deserializes a 400 response's ModelState, where each key maps to a list of messages.
 */
using System.Collections.Generic;

namespace DALSATRA.Model
{
    public class APIModelState
    {
        public Dictionary<string, List<string>> ModelState { get; set; }
    }
}
