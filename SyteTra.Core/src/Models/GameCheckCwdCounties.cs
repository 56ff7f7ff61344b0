/*
 * Holds a single array of county numbers as one data object.
 */
using System;

namespace SyteTra.Core.Models
{
    public class GameCheckCwdCounties
    {
        public Int32[] Counties { get; set; }
    }  
}
