/*
 * Links a computed column to its source columns and the function that combines their values.
 */
using System;

namespace CyvaLix
{
    public class CalculationColumnInfo
    {
        public Database.Column DesitnationColumn { get; set; }
        public Database.Column[] SourceColums { get; set; }
        public Func<double[],double> Calculation;
    }
}
