namespace GartaTro.AssetType.Dossier.Orchestrator.Misc {
    /// <summary>
    /// SafeDivide is a wrapper for a division of two numbers.
    /// This will protect from dividing by zero, this will
    /// return zero if you attempt to divide by zero.
    /// </summary>
    public static class SafeDivide {
        /// <summary>
        /// Zero is returned in place of an error, so a zero divisor gives the same result as a
        /// genuine zero quotient. Integer overloads truncate toward zero, for example 7 / 2 gives
        /// 3.
        /// </summary>
        public static long Divide(long dividend, long divisor) {
            if (divisor == 0) {
                return 0;
            }

            return dividend / divisor;
        }

        public static ulong Divide(ulong dividend, ulong divisor) {
            if (divisor == 0) {
                return 0;
            }

            return dividend / divisor;
        }

        public static uint Divide(uint dividend, uint divisor) {
            if (divisor == 0) {
                return 0;
            }

            return dividend / divisor;
        }

        public static int Divide(int dividend, int divisor) {
            if (divisor == 0) {
                return 0;
            }

            return dividend / divisor;
        }

        /// <summary>
        /// Only an exact zero is caught. A tiny nonzero divisor still divides and can give a huge
        /// result or infinity.
        /// </summary>
        public static double Divide(double dividend, double divisor) {
            if (divisor == 0) {
                return 0;
            }

            return dividend / divisor;
        }

        public static float Divide(float dividend, float divisor) {
            if (divisor == 0) {
                return 0;
            }

            return dividend / divisor;
        }
    }
}
