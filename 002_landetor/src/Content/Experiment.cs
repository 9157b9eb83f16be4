using System;
using System.Collections.Generic;

namespace landetor.Content
{
    /// <summary>
    /// One A/B experiment: its groups, each drawn with its weight. assignableFromClient lets the
    /// client assign the player to a group itself.
    /// </summary>
    [Serializable]
    public class Experiment
    {
        public ExperimentId experimentId;
        public bool assignableFromClient;
        public List<ExperimentGroup> groups = new List<ExperimentGroup>();
    }
}
