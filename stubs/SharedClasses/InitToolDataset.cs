// Stand-in for the vendor's shared dataset class: a CSV dataset file holds one dataset per row, numbered from 1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SharedClasses
{
    public class InitToolDataset
    {
        public uint DatasetNumber { get; set; }

        public List<string> ContentList { get; set; }

        public InitToolDataset()
        {
            ContentList = new List<string>();
        }

        /// <summary>Reads one dataset per non-empty row. The columns are split by the culture's list separator, or by ';' or ',' when the first row holds none. Null when the file cannot be read.</summary>
        public static List<InitToolDataset> GetDatasetsFromFile(string csvPath)
        {
            try
            {
                string[] lines = System.IO.File.ReadAllLines(csvPath).Where(l => l.Trim().Length > 0).ToArray();
                List<InitToolDataset> result = new List<InitToolDataset>();
                if (lines.Length == 0) return result;

                string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                if (!lines[0].Contains(separator))
                    separator = lines[0].Contains(";") ? ";" : ",";

                foreach (string line in lines)
                {
                    InitToolDataset dataset = new InitToolDataset();
                    dataset.DatasetNumber = (uint)result.Count + 1;
                    dataset.ContentList.AddRange(line.Split(new[] { separator }, StringSplitOptions.None));
                    result.Add(dataset);
                }
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>Keeps only the given columns, in the given order, of every dataset.</summary>
        public static List<InitToolDataset> GetFilteredDatasets(List<InitToolDataset> datasets, List<int> columnIndexes)
        {
            return datasets.Select(d => new InitToolDataset
            {
                DatasetNumber = d.DatasetNumber,
                ContentList = columnIndexes.Select(i => d.ContentList[i]).ToList()
            }).ToList();
        }
    }
}
