/*
 * Loads a comma-separated steel section table into memory. SteelLibModel reads the file line by
 * line into SteelSectionModel rows, each holding named SteelPropertiesModel values that carry a
 * unit and convert themselves to numbers on demand. Header lines starting with ;;UNIT and
 * ;;COLUMNS set the unit and the column names, other lines starting with ; are skipped, and every
 * remaining line becomes one section.
 */
using Autodesk.Revit.UI;
using Garrolor.Coe.API;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Garrolor.Coe.Models
{
    [Obfuscation(Feature = "renaming", ApplyToMembers = true)]
    [JsonObject(MemberSerialization.OptOut)]
    public class SteelLibModel
    {
        public string? FileName { get; set; }
        public string TypeName { get; set; }
        public string? Unit { get; set; }
        /// <summary>
        /// Column names from the ;;COLUMNS header. Index 0 pairs with the section-name field, so
        /// data field i takes its property name from Columns[i].
        /// </summary>
        public List<string> Columns { get; set; }
        public List<SteelSectionModel> Types { get; set; }
        public SteelLibModel(string? fileName, string typeName)
        {
            Columns = [];
            FileName = fileName;
            TypeName = typeName;
            Types = [];
        }
        /// <summary>
        /// Requires FileName to be set and the ;;COLUMNS header to come before any data line; a
        /// data line with more fields than Columns holds throws ArgumentOutOfRangeException. Each
        /// property takes the Unit in force when its line is read. A second ;;COLUMNS line appends
        /// to the list rather than replacing it.
        /// </summary>
        public void LoadData()
        {
            string? line;
            int lineCount = 0;
            StreamReader sr = new(FileName!);
            while ((line = sr.ReadLine()) != null)
            {
                if (line.Trim().StartsWith(";;UNIT"))
                {
                    Unit = line.GetAfter("=");
                }
                else if (line.Trim().StartsWith(";;COLUMNS"))
                {
                    string? units = line.GetAfter("=");
                    if (!units.IsEmpty())
                    {
                        foreach (string unit in units.Split(","))
                        {
                            Columns.Add(unit);
                        }
                    }
                }
                else if (!line.Trim().StartsWith(";"))
                {
                    SteelSectionModel type = new();
                    // Example: with Columns ["Name","d"], the line "W8x10,0.2" gives Name W8x10
                    // and one property d with value 0.2. A line with no commas gives a section
                    // with a name only.
                    string[] fields = line.Split(",");
                    int fieldCount = 0;
                    foreach (string field in fields)
                    {
                        // first field is the name
                        if (fieldCount == 0)
                        {
                            type.Name = field;
                        }
                        else
                        {
                            type.Properties.Add(new(Columns[fieldCount], field, Unit!));
                        }
                        fieldCount++;
                    }
                    Types.Add(type);
                }
                lineCount++;
            }
            sr.Close();
        }
    }

    public class SteelSectionModel
    {
        public string Name { get; set; }
        public List<SteelPropertiesModel> Properties { get; set; }

        public SteelSectionModel()
        {
            this.Properties = [];
        }

        /// <summary>
        /// SingleOrDefault returns null when no property has this name and throws if two share it.
        /// AddPropertyIfLacks keeps names unique for properties added through it.
        /// </summary>
        public SteelPropertiesModel? GetByName(string name)
        {
            return Properties.SingleOrDefault(v => v.Name == name);
        }

        public void AddPropertyIfLacks(SteelPropertiesModel newProperty)
        {
            if (Properties.All(v => v.Name != newProperty.Name))
            {
                Properties.Add(newProperty);
            }
        }
    }
    public class SteelPropertiesModel
    {
        public string Name { get; set; }
        public string? Value { get; set; }
        public string? Units { get; set; }
        public SteelPropertiesModel() { }
        public SteelPropertiesModel(string name, string value, string units)
        {
            this.Name = name;
            this.Value = value;
            this.Units = units;
        }

        /// <summary>
        /// Parses Value with the invariant culture, so the decimal separator is always a period; it
        /// throws if Value is null or not a number. Values in mm and m are divided by the
        /// Extensions scale constants, and values in in are divided by 12, so 6 in becomes 0.5. Any
        /// other unit, including null, returns the parsed number unchanged.
        /// </summary>
        public double GetValue()
        {
            double value = double.Parse(this.Value!, CultureInfo.InvariantCulture);
            if (this.Units.IsEqualTo("mm"))
            {
                value /= Extensions.DUT_MILLIMETERS;
            }
            else if (this.Units.IsEqualTo("m"))
            {
                value /= Extensions.DUT_METERS;
            }
            else if (this.Units.IsEqualTo("in"))
            {
                value /= 12.0;
            }
            return value;
        }
    }
}
