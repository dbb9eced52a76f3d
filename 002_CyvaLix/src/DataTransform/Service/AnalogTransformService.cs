/*
 * Applies a configured analog transform to one reading and decides which transforms in a list can
 * run against a set of columns. CheckTransformListApplicable sets each transform's applied flag
 * from the columns present. The array overload of ApplyTransForm then finds the x, y and z columns
 * in a row and passes their values to the scalar overload. The scalar overload evaluates the
 * formula chosen by transformType.
 */
using CyvaLix.DataTransform.Interfaces;
using System;
using System.Linq;

namespace CyvaLix.DataTransform.Service
{
    internal class AnalogTransformService : IDataTransformService
    {

        /// <summary>
        /// Starts from y, so _none and any unlisted kind return y unchanged, e.g. _translin with A
        /// 1, B 2 and y 3 returns 7.
        /// </summary>
        public double ApplyTransForm(IDataTransform dataTransform, double x, double y, double z)
        {
            var result = y;

            switch (dataTransform.transformType)
            {
                case DataTransformType._none:
                    break;
                case DataTransformType._translin:
                    result = dataTransform.A + dataTransform.B * y;
                    break;
                case DataTransformType._transexp:
                    // The result is cast to float, so it carries float precision before widening
                    // back to double.
                    result = (float)Math.Exp(dataTransform.A + dataTransform.B * y);
                    break;
                case DataTransformType._trans10exp:
                    // Computes 10 raised to A + B·y as e^(ln 10 · (A + B·y)), e.g. A 0, B 2 and y
                    // 1.5 give 1000.
                    result = (float)Math.Exp(Math.Log(10.0) * (dataTransform.A + dataTransform.B * y));
                    break;
                case DataTransformType._translinX:
                    result = dataTransform.A + dataTransform.B * y + dataTransform.C * x;
                    break;
            }
            return result;
        }

        /// <summary>
        /// values and columns are parallel arrays, and each of x, y and z is read at its column's
        /// index. A column missing from the list reads as 0. E.g. columns [Time, Analog1], values
        /// [10, 2.5] and y = Analog1 give y 2.5.
        /// </summary>
        public double ApplyTransForm(IDataTransform dataTransform, double[] values, Database.Column[] columns)
        {
            var indexX = System.Array.IndexOf(columns, dataTransform.x);
            double x = (indexX >= 0) ? values[indexX] : 0;
            var indexY = System.Array.IndexOf(columns, dataTransform.y);
            double y = (indexY >= 0) ? values[indexY] : 0;
            var indexZ = System.Array.IndexOf(columns, dataTransform.z);
            double z = (indexZ >= 0) ? values[indexZ] : 0;

            var result = ApplyTransForm(dataTransform, x, y, z);
            return result;
        }

        /// <summary>
        /// Make sure all Transforms are applicable and set applied to true or false.
        /// </summary>
        /// <param name="dataTransformList"></param>
        /// <param name="columnlist"></param>
        public void CheckTransformListApplicable(IDataTransformList dataTransformList, Database.Column[] columnlist)
        {
            // A null or empty list leaves everything untouched.
            if (dataTransformList != null && dataTransformList.Count()>0)
            {
                for (var i = 0; i < dataTransformList.Count(); i++)
                {
                    var dataTransform = dataTransformList.Item(i);
                    // Reset first so that a flag left true by an earlier call with other columns
                    // does not persist.
                    dataTransform.applied = false;
                    // A Zero target is never applied. Otherwise the target and every input the
                    // formula reads must be among the columns.
                    if (dataTransform.targetColumn != Database.Column.Zero)
                    {
                        dataTransform.applied = columnlist.Contains(dataTransform.targetColumn) && CheckCalcColumns(dataTransform, columnlist);
                    }
                }
            }
        }

        /// <summary>
        /// Only y is needed by the single-input formulas; _translinX also needs x. _none and
        /// unknown kinds give false, so they are never applied.
        /// </summary>
        private bool CheckCalcColumns(IDataTransform dataTransform, Database.Column[] columns)
        {
            var result = false;
            switch(dataTransform.transformType)
            {
                case DataTransformType._none:
                    break;
                case DataTransformType._translin:
                case DataTransformType._transexp:
                case DataTransformType._trans10exp:
                    result = columns.Contains(dataTransform.y) ;
                    break;
                case DataTransformType._translinX:
                    result = columns.Contains(dataTransform.y) && columns.Contains(dataTransform.x);
                    break;
                default:
                    break;
            }

            return result;
        }

    }
}
