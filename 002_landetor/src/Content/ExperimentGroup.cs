/*
 * Serialized data for one experiment group; its description labels that group's toggle in the
 * debug settings row.
 */
using System;

namespace landetor.Content
{
    [Serializable]
    public class ExperimentGroup
    {
        public string description;
        public int weight;
        public ExperimentGroupTestData experimentGroupTestData = new ExperimentGroupTestData();
    }
}
