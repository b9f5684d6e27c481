/*
 * Collection helpers: a dictionary that disposes all its values when it is disposed, and a list of
 * strings given its own type name.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace Rat
{
    public class DisposableDict<KeyType, ValType>: Dictionary<KeyType, ValType>, IDisposable
        where ValType: IDisposable
    {
        /// <summary>
        /// Disposes every value but leaves the entries in the dictionary; keys are not disposed.
        /// </summary>
        public void Dispose()
        {
            foreach (ValType val in Values)
            {
                val.Dispose();
            }
        }
    }

    public class SeparatedText: List<string>
    {
        /// ////////////////////////////////////////////////////////////////////
        public SeparatedText()
        {}
    }

}
