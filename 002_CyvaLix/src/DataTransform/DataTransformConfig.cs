/*
 * Defines the transform kinds and maps each kind's formula text to it. The static list holds one
 * entry for every kind except _none, each with its formula string. GetTransformType looks up a
 * kind by comparing the given text against these strings exactly.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyvaLix.DataTransform
{
    public enum DataTransformType
    {
        _none,
        _translin,
        _transexp,
        _trans10exp,
        _translinX
    }
    public static class DataTransformConfig
    {
        static readonly List<TransformStringConfig> transformStringConfigs = new List<TransformStringConfig>()
        {
            new TransformStringConfig(){transformType=DataTransformType._translin, transformString="A + B*y" },
            new TransformStringConfig(){transformType=DataTransformType._transexp, transformString="exp(A + B*y)" },
            new TransformStringConfig(){transformType=DataTransformType._trans10exp, transformString="10^(A + B*y)" },
            new TransformStringConfig(){transformType=DataTransformType._translinX, transformString="A + B*y + C*x" }
        };

        /// <summary>
        /// Needs an exact, case- and space-sensitive match. "A + B*y" gives _translin, while
        /// "A+B*y" or an unknown or null string gives _none. The Count check avoids First throwing
        /// when nothing matches.
        /// </summary>
        public static DataTransformType GetTransformType(string transformString)
        {
            if (transformStringConfigs.Count(x => x.transformString == transformString) == 0) return DataTransformType._none;
            return transformStringConfigs.First(x => x.transformString == transformString).transformType;
        }

        private class TransformStringConfig
        {
            public DataTransformType transformType;
            public string transformString;
        }
    }
}
