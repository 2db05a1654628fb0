using System;

namespace BasicMathOperations
{
    public static class BasicMathTools
    {
        private const float FloatTolerance = 1e-6f;

        private const double DoubleTolerance = 1e-9;

        public static bool IsZero(float value)
        {
            return Math.Abs(value) < FloatTolerance;
        }

        public static bool IsZero(double value)
        {
            return Math.Abs(value) < DoubleTolerance;
        }

        // IEEE remainder: x less the multiple of y nearest to x
        public static float Remainder(float x, float y)
        {
            return (float)Math.IEEERemainder(x, y);
        }

        public static double Remainder(double x, double y)
        {
            return Math.IEEERemainder(x, y);
        }

        // true where the two values are equal within tolerance
        public static bool Compare(double a, double b)
        {
            return a == b || IsZero(a - b);
        }
    }
}
