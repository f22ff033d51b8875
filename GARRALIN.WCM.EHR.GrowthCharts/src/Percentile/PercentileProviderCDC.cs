/*
 * Computes growth percentiles from six CDC LMS tables read out of a zip archive of CSV files. The
 * constructor loads each table into a pair of dictionaries, one per sex, keyed by age in
 * half-months. Each file's Agemos column is doubled and rounded to form the key. Single missing
 * keys between the lowest and highest are filled by averaging their neighbours. A query converts
 * age in days to half-months and interpolates linearly between the two nearest keys. The resulting
 * L, M and S go to GetPercentile in the base class. Ages outside a table, or below a method's
 * cutoff, return NaN.
 */
using GalvoZa.Xo.Components.PediatricGrowthChart.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Percentile
{
    internal class PercentileProviderCDC : PercentileProviderBase
    {
        #region Private Constants

        private const string CSV_BMI = "bmiagerev.csv";
        private const string CSV_FOC = "hcageinf.csv";
        private const string CSV_LENGTH = "lenageinf.csv";
        private const string CSV_STATURE = "statage.csv";
        private const string CSV_WEIGHT = "wtage.csv";
        private const string CSV_WEIGHT_INFANT = "wtageinf.csv";
        /// <summary>
        /// 365.25 / 24, so HALF_MONTHS_PER_DAY, about 0.0657, is the share of a half-month that one
        /// day covers.
        /// </summary>
        private const double DAYS_PER_HALF_MONTH = 15.21875;
        private const double HALF_MONTHS_PER_DAY = 1 / DAYS_PER_HALF_MONTH;
        /// <summary>
        /// 730 days, and 1096 days with one leap day added; these are the cutoffs for the BMI table
        /// and for switching from the infant tables.
        /// </summary>
        private const int DAYS_PER_TWO_YEARS = 365 * 2;
        private const int DAYS_PER_THREE_YEARS = 365 * 3 + 1;

        #endregion

        #region Private Field Declarations

        /// <summary>
        /// Each dictionary maps a half-month index (Agemos times 2) to that age's L, M and S for
        /// one table and one sex.
        /// </summary>
        private readonly Dictionary<int, StatRecord> _bmiF = new Dictionary<int, StatRecord>();

        private readonly Dictionary<int, StatRecord> _bmiM = new Dictionary<int, StatRecord>();

        /// <summary>
        /// One reader serves all six files one after another, since its buffer and position state
        /// are per instance.
        /// </summary>
        private readonly CsvReader<StatRecord> _csvReader = new CsvReader<StatRecord>();

        private readonly Dictionary<int, StatRecord> _focF = new Dictionary<int, StatRecord>();

        private readonly Dictionary<int, StatRecord> _focM = new Dictionary<int, StatRecord>();

        private readonly Dictionary<int, StatRecord> _lengthF = new Dictionary<int, StatRecord>();

        private readonly Dictionary<int, StatRecord> _lengthM = new Dictionary<int, StatRecord>();

        private readonly Dictionary<int, StatRecord> _statureF = new Dictionary<int, StatRecord>();

        private readonly Dictionary<int, StatRecord> _statureM = new Dictionary<int, StatRecord>();

        private readonly Dictionary<int, StatRecord> _weightF = new Dictionary<int, StatRecord>();

        private readonly Dictionary<int, StatRecord> _weightM = new Dictionary<int, StatRecord>();

        private readonly Dictionary<int, StatRecord> _weightInfF = new Dictionary<int, StatRecord>();

        private readonly Dictionary<int, StatRecord> _weightInfM = new Dictionary<int, StatRecord>();

        #endregion

        #region Public Constructors

        /// <summary>
        /// All tables are loaded here, so a missing file or unparsable number fails construction.
        /// With this ZipArchive constructor, disposing the archive also closes zipStream.
        /// </summary>
        public PercentileProviderCDC(Stream zipStream)
        {
            using (ZipArchive z = new ZipArchive(zipStream, ZipArchiveMode.Read))
            {
                _buildFile(z, CSV_BMI, _bmiF, _bmiM);
                _buildFile(z, CSV_FOC, _focF, _focM);
                _buildFile(z, CSV_LENGTH, _lengthF, _lengthM);
                _buildFile(z, CSV_STATURE, _statureF, _statureM);
                _buildFile(z, CSV_WEIGHT, _weightF, _weightM);
                _buildFile(z, CSV_WEIGHT_INFANT, _weightInfF, _weightInfM);
            }
        }

        #endregion

        #region Public Methods and Operators

        public override double GetPercentileBmi(Sex sex, int ageInDays, double bmi)
        {
            // BMI is only rated from 730 days on; younger ages return NaN before any lookup.
            if (ageInDays < DAYS_PER_TWO_YEARS) return double.NaN;
            var r = _getInterpolated(sex == Sex.Male ? _bmiM : _bmiF, ageInDays);
            if (r == null) return double.NaN;
            return GetPercentile(r.Lambda, r.Mu, r.Sigma, bmi);
        }

        public override double GetPercentileHeadCirc(Sex sex, int ageInDays, double circumferenceCm)
        {
            var r = _getInterpolated(sex == Sex.Male ? _focM : _focF, ageInDays);
            if (r == null) return double.NaN;
            return GetPercentile(r.Lambda, r.Mu, r.Sigma, circumferenceCm);
        }

        public override double GetPercentileLength(Sex sex, int ageInDays, double lengthCm)
        {
            Dictionary<int, StatRecord> dict;
            // Below 1096 days the recumbent length table is used, from then on the stature table,
            // both for the same length argument.
            if (ageInDays < DAYS_PER_THREE_YEARS)
                dict = (sex == Sex.Male) ? _lengthM : _lengthF;
            else
                dict = (sex == Sex.Male) ? _statureM : _statureF;
            var r = _getInterpolated(dict, ageInDays);
            if (r == null) return double.NaN;
            return GetPercentile(r.Lambda, r.Mu, r.Sigma, lengthCm);
        }

        public override double GetPercentileWeight(Sex sex, int ageInDays, double weightKg)
        {
            Dictionary<int, StatRecord> dict;
            // Below 1096 days the infant weight table is used, from then on the older-child table.
            if (ageInDays < DAYS_PER_THREE_YEARS)
                dict = (sex == Sex.Male) ? _weightInfM : _weightInfF;
            else
                dict = (sex == Sex.Male) ? _weightM : _weightF;
            var r = _getInterpolated(dict, ageInDays);
            if (r == null) return double.NaN;
            return GetPercentile(r.Lambda, r.Mu, r.Sigma, weightKg);

        }

        public override double GetPercentileWeightForLength(Sex sex, double lengthCm, double weightKg)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Private Methods and Operators

        private double _ageInHalfMonths(int ageInDays)
        {
            return ageInDays / DAYS_PER_HALF_MONTH;
        }

        private void _buildFile(ZipArchive z, string fileName, Dictionary<int, StatRecord> recordsFemale, Dictionary<int, StatRecord> recordsMale)
        {
            using (var s = _openFile(z, fileName))
            {
                var h = _csvReader.ReadHeader(s);
                // Each of these five columns must be in the header, because the indexer returns
                // null for an unknown name; other columns get no handler and are skipped.
                h["Sex"].Handler = _handleSex;
                h["Agemos"].Handler = _handleAge;
                h["L"].Handler = _handleLambda;
                h["M"].Handler = _handleMu;
                h["S"].Handler = _handleSigma;
                // The sentinels leave a sex with no rows at min 9999 and max 0, so its fill loop
                // below does not run.
                int minFemaleID = 9999;
                int minMaleID = 9999;
                int maxMaleID = 0;
                int maxFemaleID = 0;

                foreach (var rec in _csvReader.ReadLines(s, h))
                {
                    if (rec.Sex == Sex.Male)
                    {
                        recordsMale[rec.ID] = rec;
                        if (rec.ID < minMaleID)
                            minMaleID = rec.ID;
                        if (rec.ID > maxMaleID)
                            maxMaleID = rec.ID;
                    }
                    else
                    {
                        recordsFemale[rec.ID] = rec;
                        if (rec.ID < minFemaleID)
                            minFemaleID = rec.ID;
                        if (rec.ID > maxFemaleID)
                            maxFemaleID = rec.ID;
                    }

                }
                // Fills a key missing between the lowest and highest as the 50/50 average of i - 1
                // and i + 1. For example, keys 1 and 3 with 2 absent give key 2, since (1 + 3) / 2
                // = 2. i - 1 is always present, either read or filled in the step before, but i +
                // 1 must be in the file, so a gap of two keys throws KeyNotFoundException.
                for (int i = minMaleID; i < maxMaleID; i++)
                {
                    if (recordsMale.ContainsKey(i)) continue;
                    recordsMale[i] = _interpolate(recordsMale[i - 1], recordsMale[i + 1], 0.5);
                }

                for (int i = minFemaleID; i < maxFemaleID; i++)
                {
                    if (recordsFemale.ContainsKey(i)) continue;
                    recordsFemale[i] = _interpolate(recordsFemale[i - 1], recordsFemale[i + 1], 0.5);
                }
            }
        }

        /// <summary>
        /// Example: 730 days is 730 / 15.21875 = 47.967 half-months, so frac is 0.967. Keys 47 and
        /// 48 are blended with weights 0.033 and 0.967.
        /// </summary>
        private StatRecord _getInterpolated(Dictionary<int, StatRecord> records, int ageInDays)
        {
            double age = _ageInHalfMonths(ageInDays);
            double frac = age % 1;
            // Within one day after a half-month mark the age is truncated to that key with no
            // blending; 16 days gives 1.051, so key 1 is used as it is.
            if (frac < HALF_MONTHS_PER_DAY)
            {
                return (records.TryGetValue((int)age, out StatRecord r1)) ? r1 : null;
            }
            int i1 = (int)Math.Floor(age);
            int i2 = i1 + 1;
            records.TryGetValue(i1, out StatRecord statRecord1);
            records.TryGetValue(i2, out StatRecord statRecord2);
            // With one neighbour absent, as at the edges of a table, that neighbour's values are
            // used unchanged; with both absent, null makes the caller return NaN.
            if (statRecord1 == null) return statRecord2;
            if (statRecord2 == null) return statRecord1;
            return _interpolate(statRecord1, statRecord2, Math.Abs(1 - frac));
        }

        /// <summary>
        /// Agemos in months becomes the half-month key, e.g. 24.5 gives 49 and 0 gives 0.
        /// </summary>
        private void _handleAge(StatRecord r, string value) => r.ID = (int)Math.Round(double.Parse(value, CultureInfo.InvariantCulture) * 2);

        private void _handleLambda(StatRecord r, string value) => r.Lambda = double.Parse(value, CultureInfo.InvariantCulture);

        private void _handleMu(StatRecord r, string value) => r.Mu = double.Parse(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// Only the text "1" means male; any other value, including "2", gives female.
        /// </summary>
        private void _handleSex(StatRecord r, string value) => r.Sex = (value == "1") ? Sex.Male : Sex.Female;

        private void _handleSigma(StatRecord r, string value) => r.Sigma = double.Parse(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// fractionr1 is the weight of r1 and the rest goes to r2. Only ID, L, M and S are set, so
        /// Sex keeps its default value.
        /// </summary>
        private StatRecord _interpolate(StatRecord r1, StatRecord r2, double fractionr1)
        {
            var fractionr2 = Math.Abs(1 - fractionr1);
            return new StatRecord
            {
                ID = (int)Math.Round((r1.ID + r2.ID) / 2.0),
                Lambda = fractionr1 * r1.Lambda + fractionr2 * r2.Lambda,
                Mu = fractionr1 * r1.Mu + fractionr2 * r2.Mu,
                Sigma = fractionr1 * r1.Sigma + fractionr2 * r2.Sigma
            };
        }

        private Stream _openFile(ZipArchive z, string fileName)
        {
            // Matches on the entry's file name without its folder path, so the CSV may sit in any
            // folder of the archive; the first match wins.
            var entry = z.Entries.FirstOrDefault(x => x.Name == fileName);
            var stream = entry?.Open();
            if (stream == null)
            {
                throw new InvalidOperationException($"Could not locate CSV file with name '{fileName}'");
            }
            return stream;
        }

        #endregion
    }
}
