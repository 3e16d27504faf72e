/*
 * Rescales a size into a larger StorageSizeUnit until the number is at most 1000, then rounds it.
 * A limitValue of 0 returns the input unchanged; any other value only enables the conversion.
 * Units whose numeric value is a multiple of 10 step by 1000, while BYTE and all other units step
 * by 1024. For example, 2500000 in a unit worth 1024 is divided twice, giving 2.38, and endUnit
 * becomes the enum value 1024^3.
 */
using GartaTro.Collector.Common.Enum;
using System;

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

            bool isLimitUsed = true;

            if (baseUnit != StorageSizeUnit.BYTE)
            {
                if ((long)baseUnit % 10 == 0)
                {
                    isLimitUsed = false;
                }
            }

            double endValue = baseValue;

            var limit = isLimitUsed ? 1024 : 1000;
            var power = Math.Round(Math.Log((long)baseUnit, limit));

            while (endValue != 0)
            {
                if (endValue <= 1000)
                {
                    break;
                }
                endValue = endValue / limit;
                power++;
            }

            endUnit = (StorageSizeUnit) (Math.Pow(limit, power));

            return Math.Round(endValue, decimalPoints, MidpointRounding.AwayFromZero);
        }
    }
}
