/*
 * Defines two exception types; each passes a caller's message to Exception or uses its own fixed
 * default text when constructed without one.
 */
using System;

namespace ValdeTra
{
    public class CustomException : Exception
    {
        public CustomException() : base("EXCEPTION")
        {

        }

        public CustomException(string message) : base(message)
        {

        }
    }
    public class RequireFileNotFoundException : Exception
    {
        public RequireFileNotFoundException() : base("REQUIRE FILE NOT FOUND")
        {

        }

        public RequireFileNotFoundException(string message) : base(message)
        {

        }
    }
 


}
