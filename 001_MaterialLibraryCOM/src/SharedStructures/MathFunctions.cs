using System;

namespace SharedStructures
{
    public static class MathFunctions
    {
        private const decimal MillimetresPerInch = 25.4m;
        private const decimal GramsPerPound = 453.59237m;
        private const decimal CubicDecimetresPerCubicInch = 0.016387064m;

        /// <summary>
        /// Converts value between the units the material library stores and shows, rounded to
        /// precision places and without trailing zeros: 25.4 mm gives 1 in, 0.5 in gives 12.7 mm.
        /// </summary>
        public static decimal convertUnit(string fromUnit, string toUnit, decimal value, int precision = 4)
        {
            decimal result;
            switch (fromUnit + ">" + toUnit)
            {
                case "in>mm":
                    result = value * MillimetresPerInch;
                    break;
                case "mm>in":
                    result = value / MillimetresPerInch;
                    break;
                case "g/dm3>lb/in3":
                    result = value * CubicDecimetresPerCubicInch / GramsPerPound;
                    break;
                case "hp/dm3>hp/in3":
                    result = value * CubicDecimetresPerCubicInch;
                    break;
                default:
                    throw new ArgumentException("Cannot convert " + fromUnit + " to " + toUnit + ".");
            }

            // Dividing by a one with many decimals drops the trailing zeros from the scale.
            return Math.Round(result, precision) / 1.000000000000000000000000000000000m;
        }
    }
}
