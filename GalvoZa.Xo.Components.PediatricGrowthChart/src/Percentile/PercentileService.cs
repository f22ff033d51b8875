using GalvoZa.Xo.Components.PediatricGrowthChart.Logging;
using GalvoZa.Xo.Components.PediatricGrowthChart.Model;
using System;
using System.IO;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Percentile
{
    /// <summary>
    /// Encapsulated service for the ability to retrieve a measurement Percentile.
    /// </summary>
    public static class PercentileService
    {
        // 2 years
        private const int DAYS_PER_TWO_YEARS = 730;

        // Fields
        private static string _errorText;
        /// <summary>
        /// Set only by _initialize, after the first attempt, whether it succeeded or not.
        /// </summary>
        private static bool _initialized;
        private static IPercentileProvider _providerCDC;
        private static IPercentileProvider _providerWHO;

        /// <summary>
        /// Gets the BMI percentile
        /// </summary>
        /// <param name="sex">The sex</param>
        /// <param name="ageInDays">The age in days</param>
        /// <param name="bmi">The BMI value</param>
        /// <returns>
        /// A formatted string.
        /// </returns>
        public static string GetBmiText(Sex sex, int ageInDays, double bmi)
        {
            // This will blank out the static fields if something goes wrong
            _initialize();

            // When _errorText is set, one or both providers may be null, so this check must stay
            // ahead of any provider call.
            if (_errorText != null)
            {
                return _errorText;
            }

            // Only the text variant explains the two-year minimum; GetBmiValue returns NaN for the
            // same case.
            if (ageInDays < DAYS_PER_TWO_YEARS)
            {
                return "BMI charts do not exist for patients younger than two years old.";
            }

            try
            {
                double percentile = _getBmiValue(sex, ageInDays, bmi);
                return _getPercentileText(percentile);
            }
            catch (Exception x)
            {
                // Provider exceptions, such as reading an unfilled table slot, are logged and
                // shown as "Error: " plus the exception message instead of propagating.
                LogService.Error(x);
                return "Error: " + x.Message;
            }
        }

        /// <summary>
        /// Gets the BMI percentile
        /// </summary>
        /// <param name="sex">The sex</param>
        /// <param name="ageInDays">The age in days</param>
        /// <param name="bmi">The BMI value</param>
        /// <returns>
        /// A double NaN if not initialized or out of range, or the value
        /// for the percentile.
        /// </returns>
        public static double GetBmiValue(Sex sex, int ageInDays, double bmi)
        {
            // This will blank out the static fields if something goes wrong
            _initialize();

            if (_errorText != null)
            {
                return double.NaN;
            }

            if (ageInDays < DAYS_PER_TWO_YEARS)
            {
                return double.NaN;
            }

            try
            {
                return _getBmiValue(sex, ageInDays, bmi);
            }
            catch (Exception x)
            {
                // The value variants log and return NaN, so callers cannot tell a failure from an
                // out-of-range input.
                LogService.Error(x);
                return double.NaN;
            }
        }

        /// <summary>
        /// Gets the head circumference percentile
        /// </summary>
        /// <param name="sex">The sex</param>
        /// <param name="ageInDays">The age in days</param>
        /// <param name="circumferenceCm">The circumference in centimeters</param>
        /// <returns>
        /// A formatted string.
        /// </returns>
        public static string GetHeadCircText(Sex sex, int ageInDays, double circumferenceCm)
        {
            // This will blank out the static fields if something goes wrong
            _initialize();

            if (_errorText != null)
            {
                return _errorText;
            }

            try
            {
                double percentile = _getHeadCircValue(sex, ageInDays, circumferenceCm);
                return _getPercentileText(percentile);
            }
            catch (Exception x)
            {
                LogService.Error(x);
                return "Error: " + x.Message;
            }
        }

        /// <summary>
        /// Gets the head circumference percentile
        /// </summary>
        /// <param name="sex">The sex</param>
        /// <param name="ageInDays">The age in days</param>
        /// <param name="circumferenceCm">The circumference in centimeters</param>
        /// <returns>
        /// A double NaN if not initialized or out of range, or the value
        /// for the percentile.
        /// </returns>
        public static double GetHeadCircValue(Sex sex, int ageInDays, double circumferenceCm)
        {
            // This will blank out the static fields if something goes wrong
            _initialize();

            if (_errorText != null)
            {
                return double.NaN;
            }

            try
            {
                return _getHeadCircValue(sex, ageInDays, circumferenceCm);
            }
            catch (Exception x)
            {
                LogService.Error(x);
                return double.NaN;
            }
        }

        /// <summary>
        /// Gets the length percentile
        /// </summary>
        /// <param name="sex">The sex</param>
        /// <param name="ageInDays">The age in days</param>
        /// <param name="lengthCm">The length in centimeters</param>
        /// <returns>
        /// A formatted string.
        /// </returns>
        public static string GetLengthText(Sex sex, int ageInDays, double lengthCm)
        {
            // This will blank out the static fields if something goes wrong
            _initialize();

            if (_errorText != null)
            {
                return _errorText;
            }

            try
            {
                double percentile = _getLengthValue(sex, ageInDays, lengthCm);
                return _getPercentileText(percentile);
            }
            catch (Exception x)
            {
                LogService.Error(x);
                return "Error: " + x.Message;
            }
        }

        /// <summary>
        /// Gets the length percentile
        /// </summary>
        /// <param name="sex">The sex.</param>
        /// <param name="ageInDays">The age in days.</param>
        /// <param name="lengthCm">The length in centimeters.</param>
        /// <returns>
        /// A double NaN if not initialized or out of range, or the value
        /// for the percentile.
        /// </returns>
        public static double GetLengthValue(Sex sex, int ageInDays, double lengthCm)
        {
            // This will blank out the static fields if something goes wrong
            _initialize();

            if (_errorText != null)
            {
                return double.NaN;
            }

            try
            {
                return _getLengthValue(sex, ageInDays, lengthCm);
            }
            catch (Exception x)
            {
                LogService.Error(x);
                return double.NaN;
            }
        }

        /// <summary>
        /// Gets the weight-for-length percentile
        /// </summary>
        /// <param name="sex">The sex</param>
        /// <param name="lengthCm">The length in centimeters</param>
        /// <param name="weightKg">The weight in kilograms</param>
        /// <returns>
        /// A formatted string.
        /// </returns>
        public static string GetWeightForLengthText(Sex sex, double lengthCm, double weightKg)
        {
            // This will blank out the static fields if something goes wrong
            _initialize();

            if (_errorText != null)
            {
                return _errorText;
            }

            try
            {
                double percentile = _getWeightForLengthValue(sex, lengthCm, weightKg);
                return _getPercentileText(percentile);
            }
            catch (Exception x)
            {
                LogService.Error(x);
                return "Error: " + x.Message;
            }
        }

        /// <summary>
        /// Gets the weight-for-length percentile
        /// </summary>
        /// <param name="sex">The sex</param>
        /// <param name="lengthCm">The length in centimeters</param>
        /// <param name="weightKg">The weight in kilograms</param>
        /// <returns>
        /// A double NaN if not initialized or out of range, or the value
        /// for the percentile.
        /// </returns>
        public static double GetWeightForLengthValue(Sex sex, double lengthCm, double weightKg)
        {
            // This will blank out the static fields if something goes wrong
            _initialize();

            if (_errorText != null)
            {
                return double.NaN;
            }

            try
            {
                return _getWeightForLengthValue(sex, lengthCm, weightKg);
            }
            catch (Exception x)
            {
                LogService.Error(x);
                return double.NaN;
            }
        }

        /// <summary>
        /// Gets the weight percentile
        /// </summary>
        /// <param name="sex">The sex</param>
        /// <param name="ageInDays">The age in days</param>
        /// <param name="weightKg">The weight in kilograms</param>
        /// <returns>
        /// A formatted string.
        /// </returns>
        public static string GetWeightText(Sex sex, int ageInDays, double weightKg)
        {
            // This will blank out the static fields if something goes wrong
            _initialize();

            if (_errorText != null)
            {
                return _errorText;
            }

            try
            {
                double percentile = _getWeightValue(sex, ageInDays, weightKg);
                return _getPercentileText(percentile);
            }
            catch (Exception x)
            {
                LogService.Error(x);
                return "Error: " + x.Message;
            }
        }

        /// <summary>
        /// Gets the weight percentile
        /// </summary>
        /// <param name="sex">The sex</param>
        /// <param name="ageInDays">The age in days</param>
        /// <param name="weightKg">The weight in kilograms</param>
        /// <returns>
        /// A double NaN if not initialized or out of range, or the value
        /// for the percentile.
        /// </returns>
        public static double GetWeightValue(Sex sex, int ageInDays, double weightKg)
        {
            // This will blank out the static fields if something goes wrong
            _initialize();

            if (_errorText != null)
            {
                return double.NaN;
            }

            try
            {
                return _getWeightValue(sex, ageInDays, weightKg);
            }
            catch (Exception x)
            {
                LogService.Error(x);
                return double.NaN;
            }
        }

        /// <summary>
        /// Always uses the CDC provider; the under-two cutoff is enforced only by the public
        /// callers.
        /// </summary>
        private static double _getBmiValue(Sex sex, int ageInDays, double bmi)
        {
            // CDC only for BMI, based only on age in days (no 2-year minimum)
            // Rounding occurs in formatter
            return _providerCDC.GetPercentileBmi(sex, ageInDays, bmi);
        }

        private static double _getHeadCircValue(Sex sex, int ageInDays, double circumferenceCm)
        {
            // Day 729 goes to WHO and day 730 to CDC. The WHO table accepts ages up to 734, so its
            // last five days are never used here.
            IPercentileProvider provider = ageInDays < DAYS_PER_TWO_YEARS ? _providerWHO : _providerCDC;
            // Rounding occurs in formatter
            return provider.GetPercentileHeadCirc(sex, ageInDays, circumferenceCm);
        }

        private static double _getLengthValue(Sex sex, int ageInDays, double lengthCm)
        {
            IPercentileProvider provider = ageInDays < DAYS_PER_TWO_YEARS ? _providerWHO : _providerCDC;
            // Rounding occurs in formatter
            return provider.GetPercentileLength(sex, ageInDays, lengthCm);
        }

        /// <summary>
        /// NaN is checked first so it is never formatted. The WHO weight-for-length lookup returns
        /// infinities for lengths outside its table. Finite values are rounded to whole numbers,
        /// e.g. 97.6 gives "Percentile: 98%".
        /// </summary>
        private static string _getPercentileText(double percentile)
        {
            if (double.IsNaN(percentile))
            {
                return "Percentile: Not available";
            }

            if (double.IsNegativeInfinity(percentile))
            {
                return "Percentile: 0%";
            }

            if (double.IsPositiveInfinity(percentile))
            {
                return "Percentile: 100%";
            }

            // Round to whole number
            return string.Format("Percentile: {0:##0}%", percentile);
        }

        /// <summary>
        /// Always uses WHO, whatever the age, and takes no age at all. Lengths outside the WHO
        /// table come back as infinities and are shown as 0% or 100%.
        /// </summary>
        private static double _getWeightForLengthValue(Sex sex, double lengthCm, double weightKg)
        {
            return _providerWHO.GetPercentileWeightForLength(sex, lengthCm, weightKg);
        }

        private static double _getWeightValue(Sex sex, int ageInDays, double weightKg)
        {
            IPercentileProvider provider = ageInDays < DAYS_PER_TWO_YEARS ? _providerWHO : _providerCDC;

            // Rounding occurs in formatter
            return provider.GetPercentileWeight(sex, ageInDays, weightKg);
        }

        /// <summary>
        /// Loads both providers on the first call; every later call returns immediately.
        /// </summary>
        private static void _initialize()
        {
            if (_initialized)
            {
                return;
            }

            try
            {
                // BaseDirectory is the application's base folder, not the working directory, so
                // the data file must sit there.
                string currentRoot = AppContext.BaseDirectory;
                string dataPath = Path.Combine(currentRoot, PercentileProviderWHO.DATA_FILE_NAME);
                // Checked up front so the error names the full path that was searched.
                if (!File.Exists(dataPath))
                {
                    throw new FileNotFoundException("Could not locate Well Child population statistics data at '" + dataPath + "'");
                }

                // Each provider reads its own freshly opened stream, so the CDC read starts at
                // position 0 whatever the WHO read left behind. The provider leaves the stream
                // open, so this using is what closes it.
                using (var fs = File.Open(dataPath, FileMode.Open, FileAccess.Read))
                {
                    _providerWHO = new PercentileProviderWHO(fs);
                }

                using (var fs = File.Open(dataPath, FileMode.Open, FileAccess.Read))
                {
                    _providerCDC = new PercentileProviderCDC(fs);
                }
            }
            catch (Exception x)
            {
                LogService.Error(x);
                // If the WHO load succeeded before the CDC load failed, _providerWHO stays set but
                // can't be reached, because every call stops at this text.
                _errorText = "Percentiles not available: " + x.Message;
            }

            // This is set even when loading failed, so a failure is never retried. _errorText
            // stays set for the life of the process, and every call returns it or NaN.
            _initialized = true;
        }
    }
}
