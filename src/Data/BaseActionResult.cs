/*
 * Plain result holder with a success flag, a message and an error list.
 */
using System.Collections.Generic;

namespace ValdeTra.Data
{
    public class BaseActionResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public List<string> Errors { get; set; }
    }
}
