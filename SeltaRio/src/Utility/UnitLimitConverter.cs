/*
 * Scales a storage size up by factors of 1024 or 1000 until the number is at most 1000, returning
 * the rounded number and, through endUnit, the unit whose enum value equals the resulting power of
 * the factor; a zero limitValue returns the input unchanged.
 */
using System;
using GartaTro.Collector.Common.Enum;

namespace SeltaRio.Utility
{
    public static class UnitLimitConverter
    {
        public static double Convert(double baseValue, StorageSizeUnit baseUnit, out StorageSizeUnit endUnit, long limitValue, int decimalPoints = 2)
        {
            if (limitValue == 0)
            {
                endUnit = baseUnit;
                return baseValue;
            }
            var useMultiplesOfThousand = true;
            // Enum values that are multiples of 10 select the factor 1000; for unit value 1024 and
            // size 5000, scalar is log1024(1024) = 1, one division gives 4.8828125 and scalar 2,
            // so endUnit is 1048576 and 4.88 is returned.
            if (baseUnit != StorageSizeUnit.B && (long)baseUnit % 10 == 0)
            {
                useMultiplesOfThousand = false;
            }

            double convertedValue = baseValue;
            int multiplier = useMultiplesOfThousand ? 1024 : 1000;
            double scalar = Math.Round(Math.Log((int)baseUnit, multiplier));

            while (convertedValue != 0)
            {
                if (convertedValue <= 1000)
                {
                    break;
                }
                convertedValue /= multiplier;
                scalar++;
            }

            endUnit = (StorageSizeUnit)(long)Math.Pow(multiplier, scalar);
            return Math.Round(convertedValue, decimalPoints, MidpointRounding.AwayFromZero);
        }
    }
}
