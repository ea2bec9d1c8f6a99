/*
 * Static logging entry points for debug, warning and error levels, each with format-argument,
 * plain and single-argument overloads. Every body is empty, so calls produce no output, although
 * callers still evaluate the arguments.
 */
using System;

namespace App
{
    internal class Logger
    {
        static public void Debug(string s, params object[] parms)
        {
        }
        
        static public void Debug(string s)
        {
        }

        static public void Debug(string s, Object arg)
        {
        }

        static public void Warning(string s, params object[] parms)
        {
        }

        static public void Warning(string s)
        {
        }

        static public void Warning(string s, Object arg)
        {
        }

        static public void Error(string s, params object[] parms)
        {
        }

        static public void Error(string s)
        {
        }

        static public void Error(string s, Object arg)
        {
        }
    }
}
