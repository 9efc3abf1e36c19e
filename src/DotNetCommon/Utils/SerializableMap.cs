/*
 * Holds string pairs in a dictionary and converts them to and from a single string. SaveMap writes
 * each pair as encoded key, comma, encoded value and semicolon. LoadMap clears the map and
 * rebuilds it by splitting that text apart again.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.Utils
{
    public class SerializableMap
    {
        private Dictionary<string, string> m_Map;

        public SerializableMap()
        {
            m_Map = new Dictionary< string , string >();
        }
        
        public void              AddPair(string sParam , string sValue)
        {
	        // Dictionary.Add throws if the key is already present, so replacing a value needs
	        // RemoveValue first.
	        m_Map.Add(sParam, sValue);
        }

        public void              RemoveValue(string sParam)
        {
	        if (m_Map.ContainsKey(sParam))
		        m_Map.Remove(sParam);
        }
        
        public Dictionary< string , string > GetMap()
        {
	        // Returns the live dictionary, not a copy, so changes made through it affect this map.
	        return m_Map;
        }
        public bool              GetValue(string sParam, out string sValue)
        {
	        return m_Map.TryGetValue(sParam, out sValue);
        }

        public void              Clear()
        {
	        m_Map.Clear();
        }
        
        public void		         SaveMap(out string sMap)
        {
            sMap = "";
            // An empty map leaves sMap as the empty string.
            foreach (var pair in m_Map)
                sMap += DSUtils.StrToBase64(pair.Key) + "," + DSUtils.StrToBase64(pair.Value) + ";";
        }

        public void		         LoadMap(string sMap)
        {
            // Null input returns early and does not clear the current entries.
            if (sMap == null)
                return;

            m_Map.Clear();

            // The trailing semicolon leaves an empty last piece, which ParseParam ignores because
            // it splits into a single element.
            string[] aParams = sMap.Split(';');
            foreach (var sParam in aParams)
                ParseParam(sParam);
        }

        private void ParseParam(string sParam)
        {
            string[] aValues = sParam.Split(',');
            if (aValues.Count()== 2)
            {
                string sKey = DSUtils.Base64ToStr(aValues[0]);
                string sVal = DSUtils.Base64ToStr(aValues[1]);
                // A repeated key in the input makes Add throw, leaving only the entries parsed
                // before it.
                m_Map.Add(sKey, sVal);
            }
        }
    }
}
