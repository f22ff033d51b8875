using GalvoZa.Xo.Components.PediatricGrowthChart.Model;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Percentile
{
    /// <summary>
    /// Concrete provider for WHO growth data.
    /// </summary>
    public class PercentileProviderWHO : PercentileProviderBase
    {
        // Fields
        public const string DATA_FILE_NAME = @"VEN_StatData.sd";
        /// <summary>
        /// Indexed by length in millimeters minus 450: slot 0 is 45.0 cm and slot 6500 is 695.0 cm.
        /// </summary>
        private StatRecord[] _femaleWfl = new StatRecord[MAX_WFL_MM_COUNT];
        /// <summary>
        /// Number of female rows stored so far, which is also the next free slot in _femaleStats.
        /// </summary>
        private int _fRecordCount;
        /// <summary>
        /// One entry per day of age, in slots 0 to 734.
        /// </summary>
        private StatRecordUnified[] _femaleStats = new StatRecordUnified[MAX_AGE_INDEX];
        public const string ERROR_TEMPLATE = "Please verify the integrity of the file '" + DATA_FILE_NAME + "' - {0}";

        /// <summary>
        /// Two years of days, plus 5 additional days.
        /// </summary>
        public const int MAX_AGE_INDEX = (365 * 2) + 5;
        private StatRecord[] _maleWfl = new StatRecord[MAX_WFL_MM_COUNT];
        private int _mRecordCount;
        private StatRecordUnified[] _maleStats = new StatRecordUnified[MAX_AGE_INDEX];

        /// <summary>
        /// The number of weight-for-length entries, indexed by millimeters of length offset by 450.
        /// </summary>
        public const int MAX_WFL_MM_COUNT = 6501;

        /// <summary>
        /// Initializes a new instance of the <see cref="PercentileProviderWHO"/> class.
        /// </summary>
        /// <param name="zipDataStream">The zip data source.</param>
        /// <exception cref="InvalidOperationException">Data not found.</exception>
        public PercentileProviderWHO(Stream zipDataStream)
        {
            // leaveOpen is true, so disposing the archive does not close the stream; the caller
            // owns it and must dispose it.
            using (var archive = new ZipArchive(zipDataStream, ZipArchiveMode.Read, true))
            {
                // This matches on the entry's file name only, so the csv is found in any folder of
                // the archive, and the first match wins.
                ZipArchiveEntry firstEntry = archive.Entries.FirstOrDefault(x => x.Name == "WHOref_d.csv") ?? throw new InvalidOperationException(string.Format(ERROR_TEMPLATE, "Does not contain the WHO reference data csv file"));

                // Get the main LMS values
                using (var entryStream = firstEntry.Open())
                {
                    _readUnifiedLMS(entryStream);
                }

                ZipArchiveEntry secondEntry = archive.Entries.FirstOrDefault(x => x.Name == "WHOref_d_wfl.csv") ?? throw new InvalidOperationException(string.Format(ERROR_TEMPLATE, "Does not contain the WHO reference data csv file for Weight-for-Length"));

                // Get the WFL LMS values
                using (var entryStream = secondEntry.Open())
                {
                    _readWflLMS(entryStream);
                }
            }
        }

        /// <summary>
        /// Gets the percentile value for BMI.
        /// </summary>
        /// <param name="sex">The sex.</param>
        /// <param name="ageInDays">The age in days.</param>
        /// <param name="bmi">The bmi value.</param>
        /// <returns>
        /// The percentile value.
        /// </returns>
        public override double GetPercentileBmi(Sex sex, int ageInDays, double bmi)
        {
            if (!_isValidAgeInDays(ageInDays))
            {
                return double.NaN;
            }

            // Each sex's array is filled in file row order, not by the AgeDays column. A row's
            // slot is its position among that sex's rows, so the file must list every day from 0
            // upward with no gaps. A slot the file never filled is null, and reading it here
            // throws.
            StatRecordUnified r = sex == Sex.Male ? _maleStats[ageInDays] : _femaleStats[ageInDays];
            return GetPercentile(r.Bmi_Lambda, r.Bmi_Mu, r.Bmi_Sigma, bmi);
        }

        /// <summary>
        /// Gets the percentile for HEADC (head circumference).
        /// </summary>
        /// <param name="sex">The sex.</param>
        /// <param name="ageInDays">The age in days.</param>
        /// <param name="circumferenceCm">The circumference in cm.</param>
        /// <returns>
        /// The percentile value.
        /// </returns>
        public override double GetPercentileHeadCirc(Sex sex, int ageInDays, double circumferenceCm)
        {
            if (!_isValidAgeInDays(ageInDays))
            {
                return double.NaN;
            }

            StatRecordUnified r = sex == Sex.Male ? _maleStats[ageInDays] : _femaleStats[ageInDays];
            return GetPercentile(r.Head_Lambda, r.Head_Mu, r.Head_Sigma, circumferenceCm);
        }

        /// <summary>
        /// Gets the percentile for LEN (length).
        /// </summary>
        /// <param name="sex">The sex.</param>
        /// <param name="ageInDays">The age in days.</param>
        /// <param name="lengthCm">The length in cm.</param>
        /// <returns>
        /// The percentile value.
        /// </returns>
        public override double GetPercentileLength(Sex sex, int ageInDays, double lengthCm)
        {
            if (!_isValidAgeInDays(ageInDays))
            {
                return double.NaN;
            }

            StatRecordUnified r = sex == Sex.Male ? _maleStats[ageInDays] : _femaleStats[ageInDays];
            return GetPercentile(r.Length_Lambda, r.Length_Mu, r.Length_Sigma, lengthCm);
        }

        /// <summary>
        /// Gets the percentile value for weight.
        /// </summary>
        /// <param name="sex">The sex.</param>
        /// <param name="ageInDays">The age in days.</param>
        /// <param name="weightKg">The weight in kg.</param>
        /// <returns>
        /// The percentile value.
        /// </returns>
        public override double GetPercentileWeight(Sex sex, int ageInDays, double weightKg)
        {
            if (!_isValidAgeInDays(ageInDays))
            {
                return double.NaN;
            }

            StatRecordUnified r = sex == Sex.Male ? _maleStats[ageInDays] : _femaleStats[ageInDays];
            return GetPercentile(r.Weight_Lambda, r.Weight_Mu, r.Weight_Sigma, weightKg);
        }

        /// <summary>
        /// Gets the percentile for weight-for-length WFL.
        /// </summary>
        /// <param name="sex">The sex.</param>
        /// <param name="lengthCm">The length in cm.</param>
        /// <param name="weightKg">The weight in kg.</param>
        /// <returns>
        /// The percentile value.
        /// </returns>
        public override double GetPercentileWeightForLength(Sex sex, double lengthCm, double weightKg)
        {
            // The length in centimeters is converted to millimeters and
            // offset by 450 to get the array index.
            int idx = (int)Math.Round((lengthCm * 10.0) - 450.0);
            // Math.Round rounds to the nearest whole number, so 44.96 cm (-0.4) still maps to slot
            // 0 while 44.9 cm (-1) falls below the table. Lengths outside the table return
            // infinities rather than NaN, and the service shows them as 0% or 100%.
            if (idx < 0)
            {
                return double.NegativeInfinity;
            }

            if (idx >= MAX_WFL_MM_COUNT)
            {
                return double.PositiveInfinity;
            }

            StatRecord r = sex == Sex.Male ? _maleWfl[idx] : _femaleWfl[idx];
            return GetPercentile(r.Lambda, r.Mu, r.Sigma, weightKg);
        }

        /// <summary>
        /// The file's decimals use "." whatever the machine's culture.
        /// </summary>
        private void _handleAge(StatRecordUnified r, string value) => r.AgeDays = int.Parse(value);

        private void _handleBmiL(StatRecordUnified r, string value) => r.Bmi_Lambda = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleBmiM(StatRecordUnified r, string value) => r.Bmi_Mu = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleBmiS(StatRecordUnified r, string value) => r.Bmi_Sigma = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleFocL(StatRecordUnified r, string value) => r.Head_Lambda = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleFocM(StatRecordUnified r, string value) => r.Head_Mu = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleFocS(StatRecordUnified r, string value) => r.Head_Sigma = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleLenL(StatRecordUnified r, string value) => r.Length_Lambda = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleLenM(StatRecordUnified r, string value) => r.Length_Mu = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleLenS(StatRecordUnified r, string value) => r.Length_Sigma = double.Parse(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// A column value of "1" is male; every other value is female.
        /// </summary>
        private void _handleSex(StatRecordUnified r, string value) => r.Sex = ((value == "1") ? Sex.Male : Sex.Female);

        private void _handleWeiL(StatRecordUnified r, string value) => r.Weight_Lambda = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleWeiM(StatRecordUnified r, string value) => r.Weight_Mu = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleWeiS(StatRecordUnified r, string value) => r.Weight_Sigma = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleWflL(StatRecord r, string value) => r.Lambda = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleWflLen(StatRecord r, string value)
        {
            // This uses the same index formula as the lookup: "65.3" becomes 653 mm, and minus 450
            // gives slot 203. Rounding before the cast keeps a product like 652.9999 from
            // truncating to slot 202.
            r.ID = (int)((Math.Round(double.Parse(value, CultureInfo.InvariantCulture) * 10.0)) - 450.0);
        }

        private void _handleWflM(StatRecord r, string value) => r.Mu = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleWflS(StatRecord r, string value) => r.Sigma = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleWflSex(StatRecord r, string value) => r.Sex = ((value == "1") ? Sex.Male : Sex.Female);

        // Methods
        private bool _isValidAgeInDays(int ageInDays)
        {
            // The upper bound is exclusive, so 734 is the last valid day. Out-of-range ages give
            // NaN instead of throwing.
            if ((ageInDays < 0) || (ageInDays >= MAX_AGE_INDEX))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads one LMS row per sex and day, covering weight, length, head circumference and BMI.
        /// </summary>
        private void _readUnifiedLMS(Stream s)
        {
            var csvReader = new CsvReader<StatRecordUnified>();

            // Should throw an InvalidOperationException if indices are out of range -
            // but only on first addition of an actual value.
            CsvReader<StatRecordUnified>.CsvHeaders headers = csvReader.ReadHeader(s);

            // Add the handlers
            headers["_agedays"].Handler = _handleAge;
            headers["_bmi_l"].Handler = _handleBmiL;
            headers["_bmi_m"].Handler = _handleBmiM;
            headers["_bmi_s"].Handler = _handleBmiS;
            headers["_headc_l"].Handler = _handleFocL;
            headers["_headc_m"].Handler = _handleFocM;
            headers["_headc_s"].Handler = _handleFocS;
            headers["_len_l"].Handler = _handleLenL;
            headers["_len_m"].Handler = _handleLenM;
            headers["_len_s"].Handler = _handleLenS;
            headers["sex"].Handler = _handleSex;
            headers["_wei_l"].Handler = _handleWeiL;
            headers["_wei_m"].Handler = _handleWeiM;
            headers["_wei_s"].Handler = _handleWeiS;

            foreach (StatRecordUnified record in csvReader.ReadLines(s, headers))
            {
                if (record.Sex == Sex.Male)
                {
                    // Once a sex has MAX_AGE_INDEX rows, any further rows for it are silently
                    // dropped rather than failing the load.
                    if (_mRecordCount == _maleStats.Length)
                    {
                        continue;
                    }

                    _maleStats[_mRecordCount++] = record;
                    continue;
                }

                if (_fRecordCount == _femaleStats.Length)
                {
                    continue;
                }

                _femaleStats[_fRecordCount++] = record;
            }
        }

        /// <summary>
        /// Loads the weight-for-length LMS rows, which are placed by their length value rather than
        /// in row order.
        /// </summary>
        private void _readWflLMS(Stream s)
        {
            var csvReader = new CsvReader<StatRecord>();

            // Should throw an InvalidOperationException if indices are out of range -
            // but only on first addition of an actual value.
            CsvReader<StatRecord>.CsvHeaders headers = csvReader.ReadHeader(s);

            // Add the handlers
            headers["sex"].Handler = _handleWflSex;
            headers["_len"].Handler = _handleWflLen;
            headers["_wfl_l"].Handler = _handleWflL;
            headers["_wfl_m"].Handler = _handleWflM;
            headers["_wfl_s"].Handler = _handleWflS;

            foreach (StatRecord record in csvReader.ReadLines(s, headers))
            {
                if (record.Sex == Sex.Male)
                {
                    // ID is used as the index without a check. A length under 45.0 cm or over
                    // 695.0 cm throws IndexOutOfRangeException, and a repeated length for the same
                    // sex replaces the earlier row. Lengths the file skips stay null, and
                    // GetPercentileWeightForLength throws on them.
                    _maleWfl[record.ID] = record;
                    continue;
                }

                _femaleWfl[record.ID] = record;
            }
        }
    }
}
