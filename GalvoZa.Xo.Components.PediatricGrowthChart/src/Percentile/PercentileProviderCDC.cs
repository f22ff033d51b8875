/*
 * Loads LMS tables from a zip of six CSV files and turns a child's measurement at a given age into
 * a percentile. The constructor reads each file once through a shared CsvReader. It splits the
 * rows by sex into dictionaries keyed by age in half-months and fills single missing keys with
 * midpoints. Each GetPercentile method picks the table for the sex and age band, looks up or
 * blends the rows around that age, and passes L, M and S to the base class. An age with no nearby
 * rows gives NaN. Weight-for-length throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using GalvoZa.Xo.Components.PediatricGrowthChart.Model;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Percentile
{
    public class PercentileProviderCDC : PercentileProviderBase
    {
        private const string CSV_BMI = "bmiagerev.csv";
        private const string CSV_FOC = "hcageinf.csv";
        private const string CSV_LENGTH = "lenageinf.csv";
        private const string CSV_STATURE = "statage.csv";
        private const string CSV_WEIGHT = "wtage.csv";
        private const string CSV_WEIGHT_INFANT = "wtageinf.csv";
        /// <summary>
        /// This is 365.25 / 24, the mean number of days in half a month. For example, day 761 is
        /// 761 / 15.21875 ≈ 50.004 half-months.
        /// </summary>
        private const double DAYS_PER_HALF_MONTH = 15.21875;
        /// <summary>
        /// One day expressed in half-months, about 0.0657. _getInterpolated uses it as the
        /// tolerance for treating an age as lying exactly on a table key.
        /// </summary>
        private const double HALF_MONTHS_PER_DAY = 1.0 / DAYS_PER_HALF_MONTH;
        /// <summary>
        /// 730 days. GetPercentileBmi returns NaN below this age.
        /// </summary>
        private const int DAYS_PER_TWO_YEARS = (365 * 2) + 0;
        /// <summary>
        /// 1096 days. Below this age, length and weight use the infant tables; from this age on
        /// they use the stature and general weight tables.
        /// </summary>
        private const int DAYS_PER_THREE_YEARS = (365 * 3) + 1;
        //  https://www.cdc.gov/growthcharts/percentile_data_files.htm
        private readonly Dictionary<int, StatRecord> _bmiF = new Dictionary<int, StatRecord>();
        /// <summary>
        /// Each table maps a half-month age key (Agemos × 2) to its row. One _buildFile call fills
        /// each F and M pair.
        /// </summary>
        private readonly Dictionary<int, StatRecord> _bmiM = new Dictionary<int, StatRecord>();
        private readonly Dictionary<int, StatRecord> _focF = new Dictionary<int, StatRecord>();

        private readonly Dictionary<int, StatRecord> _focM = new Dictionary<int, StatRecord>();
        /// <summary>
        /// All six loads share this reader, and its state carries over from one file to the next.
        /// Each file must therefore get ReadHeader before ReadLines, which is the order _buildFile
        /// uses.
        /// </summary>
        private readonly CsvReader<StatRecord> _csvReader = new CsvReader<StatRecord>();
        private readonly Dictionary<int, StatRecord> _lengthF = new Dictionary<int, StatRecord>();
        private readonly Dictionary<int, StatRecord> _lengthM = new Dictionary<int, StatRecord>();
        private readonly Dictionary<int, StatRecord> _statureF = new Dictionary<int, StatRecord>();
        private readonly Dictionary<int, StatRecord> _statureM = new Dictionary<int, StatRecord>();
        private readonly Dictionary<int, StatRecord> _weightF = new Dictionary<int, StatRecord>();
        private readonly Dictionary<int, StatRecord> _weightM = new Dictionary<int, StatRecord>();
        private readonly Dictionary<int, StatRecord> _weightInfF = new Dictionary<int, StatRecord>();

        private readonly Dictionary<int, StatRecord> _weightInfM = new Dictionary<int, StatRecord>();
        public PercentileProviderCDC(Stream zipStream)
        {
            // Disposing the archive also closes zipStream, because it is opened without leaveOpen.
            // All tables are fully built before that happens.
            using (var z = new ZipArchive(zipStream, ZipArchiveMode.Read))
            {
                _buildFile(z, CSV_BMI, _bmiF, _bmiM);
                _buildFile(z, CSV_FOC, _focF, _focM);
                _buildFile(z, CSV_LENGTH, _lengthF, _lengthM);
                _buildFile(z, CSV_STATURE, _statureF, _statureM);
                _buildFile(z, CSV_WEIGHT, _weightF, _weightM);
                _buildFile(z, CSV_WEIGHT_INFANT, _weightInfF, _weightInfM);
            }
        }

        public override double GetPercentileBmi(Sex sex, int ageInDays, double bmi)
        {
            // BMI is only rated from 730 days of age on, whatever keys the table holds.
            if (ageInDays < DAYS_PER_TWO_YEARS) return double.NaN;
            var record = _getInterpolated(sex == Sex.Male ? _bmiM : _bmiF, ageInDays);
            if (record == null) return double.NaN;
            return GetPercentile(record.Lambda, record.Mu, record.Sigma, bmi);
        }

        public override double GetPercentileHeadCirc(Sex sex, int ageInDays, double circumferenceCm)
        {
            var record = _getInterpolated(sex == Sex.Male ? _focM : _focF, ageInDays);
            if (record == null) return double.NaN;
            return GetPercentile(record.Lambda, record.Mu, record.Sigma, circumferenceCm);
        }

        public override double GetPercentileLength(Sex sex, int ageInDays, double lengthCm)
        {
            // At 1095 days this still picks the length table; at 1096 days it switches to stature.
            var records = ageInDays < DAYS_PER_THREE_YEARS
                              ? (sex == Sex.Male ? _lengthM : _lengthF)
                              : (sex == Sex.Male ? _statureM : _statureF);
            var record = _getInterpolated(records, ageInDays);
            if (record == null) return double.NaN;
            return GetPercentile(record.Lambda, record.Mu, record.Sigma, lengthCm);
        }

        public override double GetPercentileWeight(Sex sex, int ageInDays, double weightKg)
        {
            // Uses the same 1096-day cut as length, choosing between the infant and general weight
            // tables.
            var records = ageInDays < DAYS_PER_THREE_YEARS
                              ? (sex == Sex.Male ? _weightInfM : _weightInfF)
                              : (sex == Sex.Male ? _weightM : _weightF);
            var record = _getInterpolated(records, ageInDays);
            if (record == null) return double.NaN;
            return GetPercentile(record.Lambda, record.Mu, record.Sigma, weightKg);
        }

        public override double GetPercentileWeightForLength(Sex sex, double lengthCm, double weightKg)
        {
            // Always throws, because no weight-for-length table is loaded.
            throw new NotSupportedException();
        }
        
        private double _ageInHalfMonths(int ageInDays)
        {
            return ageInDays / DAYS_PER_HALF_MONTH;
        }

        private void _buildFile(ZipArchive z, string fileName, Dictionary<int, StatRecord> recordsFemale, Dictionary<int, StatRecord> recordsMale)
        {
            using (var file = _openFile(z, fileName))
            {
                var headers = _csvReader.ReadHeader(file);
                // Each file must have Sex, Agemos, L, M and S headers, because the indexer gives
                // null for a missing one. Other columns get no handler, and the reader skips them.
                headers["Sex"].Handler = _handleSex;
                headers["Agemos"].Handler = _handleAge;
                headers["L"].Handler = _handleLambda;
                headers["M"].Handler = _handleMu;
                headers["S"].Handler = _handleSigma;
                // The search for the lowest and highest keys starts at 9999 and 0. If a sex has no
                // rows, its min stays above its max and its gap-filling loop does not run.
                var minMale = 9999;
                var minFemale = 9999;
                int maxMale = 0, maxFemale = 0;
                // Rows with no non-empty handled cell, such as a trailing blank line, are not
                // yielded. A repeated key overwrites the earlier row.
                foreach (var record in _csvReader.ReadLines(file, headers))
                {
                    if (record.Sex == Sex.Male)
                    {
                        recordsMale[record.ID] = record;
                        if (record.ID < minMale) minMale = record.ID;
                        if (record.ID > maxMale) maxMale = record.ID;
                    }
                    else
                    {
                        recordsFemale[record.ID] = record;
                        if (record.ID < minFemale) minFemale = record.ID;
                        if (record.ID > maxFemale) maxFemale = record.ID;
                    }
                }

                // We need to interpolate values that were missing between the known ages
                for (var i = minMale; i < maxMale; i++)
                {
                    // Only gaps of a single key are filled. A missing i takes the midpoint of i -
                    // 1 and i + 1, so i + 1 must be a loaded key. For example, keys 48 and 50
                    // produce a new 49 with averaged L, M and S.
                    if (recordsMale.ContainsKey(i)) continue;
                    recordsMale[i] = _interpolate(recordsMale[i - 1], recordsMale[i + 1], 0.5);
                }

                // Same single-key gap fill for the female table.
                for (var i = minFemale; i < maxFemale; i++)
                {
                    if (recordsFemale.ContainsKey(i)) continue;
                    recordsFemale[i] = _interpolate(recordsFemale[i - 1], recordsFemale[i + 1], 0.5);
                }
            }
        }

        private StatRecord _getInterpolated(Dictionary<int, StatRecord> records, int ageInDays)
        {
            // For example, 760 days is 760 / 15.21875 ≈ 49.938 half-months, which gives a fraction
            // of 0.938.
            var halfMonths = _ageInHalfMonths(ageInDays);
            var halfMonthFraction = halfMonths % 1;
            // An age within one day past a key reads that key alone. For example, 761 days is
            // 50.004 half-months, so it reads key 50. A missing key gives null.
            if (halfMonthFraction < HALF_MONTHS_PER_DAY)
            {
                return records.TryGetValue((int)halfMonths, out var result1) ? result1 : null;
            }

            // Otherwise the floor key and the next key are blended. At 760 days, key 49 gets
            // weight |1 - 0.938| = 0.062 and key 50 gets 0.938.
            var mId = (int)Math.Floor(halfMonths);
            var pId = mId + 1;
            records.TryGetValue(mId, out var r1);
            records.TryGetValue(pId, out var r2);
            // If one neighbour is missing, the other is returned unchanged. If both are missing,
            // the result is null, which callers turn into NaN.
            if (r1 == null) return r2;
            if (r2 == null) return r1;
            return _interpolate(r1, r2, Math.Abs(1 - halfMonthFraction));
        }
        
        /// <summary>
        /// Agemos is in months, so doubling gives the half-month key, e.g. 24.5 becomes 49.
        /// The file's decimals use "." whatever the machine's culture.
        /// </summary>
        private void _handleAge(StatRecord r, string value) => r.ID = (int)Math.Round(double.Parse(value, CultureInfo.InvariantCulture) * 2); // double conversion
        /// <summary>
        /// The L, M and S cells are parsed with the invariant culture, like Agemos. A cell that
        /// cannot be parsed throws FormatException and stops the load.
        /// </summary>
        private void _handleLambda(StatRecord r, string value) => r.Lambda = double.Parse(value, CultureInfo.InvariantCulture);
        private void _handleMu(StatRecord r, string value) => r.Mu = double.Parse(value, CultureInfo.InvariantCulture);
        /// <summary>
        /// A Sex cell of "1" becomes Male, and any other text becomes Female.
        /// </summary>
        private void _handleSex(StatRecord r, string value) => r.Sex = value == "1" ? Sex.Male : Sex.Female;
        private void _handleSigma(StatRecord r, string value) => r.Sigma = double.Parse(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// Blends L, M and S with weights fractionr1 and 1 - fractionr1, where callers pass values
        /// in (0, 1]. For example, fraction 0.25 with L values 1 and 3 gives 0.25 + 2.25 = 2.5. ID
        /// is the rounded mean of the two keys, and Math.Round takes .5 to the even value, so 49
        /// and 50 give 50.
        /// </summary>
        private StatRecord _interpolate(StatRecord r1, StatRecord r2, double fractionr1) => new StatRecord
        {
            ID = (int)Math.Round((r1.ID + r2.ID) / 2.0),
            Lambda = fractionr1 * r1.Lambda + Math.Abs(1 - fractionr1) * r2.Lambda,
            Mu = fractionr1 * r1.Mu + Math.Abs(1 - fractionr1) * r2.Mu,
            Sigma = fractionr1 * r1.Sigma + Math.Abs(1 - fractionr1) * r2.Sigma,
        };

        private Stream _openFile(ZipArchive z, string fileName)
        {
            // Matches the entry's file name without its folder path, so a CSV in any folder of the
            // zip counts, and the first match wins. The caller disposes the returned stream.
            var zFile = z.Entries.FirstOrDefault(x => x.Name == fileName);
            var result = zFile?.Open();
            if (result == null)
            {
                throw new InvalidOperationException($"Could not locate CSV file with name '{fileName}'");
            }
            return result;
        }
    }
}
