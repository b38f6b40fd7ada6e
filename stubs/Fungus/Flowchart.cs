// Stand-in for Fungus's Flowchart: the scene gives it its blocks, each a routine of commands that
// runs over frames; ExecuteBlock starts the block of that name. ExecuteHandler is here for the
// IExecuteHandlerConfigurator interface that names it.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    public class Flowchart : MonoBehaviour
    {
        Dictionary<string, Func<IEnumerator>> _blocks = new Dictionary<string, Func<IEnumerator>>();

        /// <summary>Scene side: the commands of the block with this name.</summary>
        public void SetBlock(string blockName, Func<IEnumerator> commands)
        {
            _blocks[blockName] = commands;
        }

        public bool ExecuteBlock(string blockName)
        {
            if (!_blocks.TryGetValue(blockName, out var commands))
            {
                Debug.LogError("Block " + blockName + " does not exist");
                return false;
            }
            StartCoroutine(commands());
            return true;
        }
    }

    public class ExecuteHandler : MonoBehaviour
    {
    }
}
