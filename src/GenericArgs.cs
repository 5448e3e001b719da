/*
 * Event payload whose numbered int, float, string and bool fields carry whatever values a sender
 * and its handler agree on; nothing here gives them meaning.
 */
using System;

namespace bounty1
{
    public class GenericArgs : EventArgs
    {
        public int int00;
        public int int01;
        public int int02;
        public int int03;
        public int int04;
        public int int05;
        public int int06;
        public float float00;
        public float float01;
        public float float02;
        public float float03;
        public string string00;
        public string string01;
        public string string02;
        public bool bool01;

    }
}
