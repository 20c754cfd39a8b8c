/*
 * An exception type with only a parameterless constructor and no extra data.
 */
using System;

namespace Galnetix
{
    public class QuitException : Exception
    {
        public QuitException() { }
    }

}
