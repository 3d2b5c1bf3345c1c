/*
 * Keeps a list of named, typed annotation values (integer, single, double or text) in insertion
 * order and finds entries by a linear search on name. Each SetValue overload adds an entry when
 * the name is absent. Otherwise it updates the entry in place and throws InvalidDataException if
 * the stored type differs. GetValue overloads instead return false on a missing name or a type
 * mismatch. Single and double entries share one double field and are told apart only by the
 * entry's type tag.
 */
using System;
using System.IO;
using System.Collections.Generic;
namespace SelviZa.CycloneModel.Geometry
{
    public class CmAnnotations
    {
        //- Internal variables = name, (type, value)
        private List<CmAnnotation> _Variables = new List<CmAnnotation>();
        public CmAnnotations(){}
        /// <summary>
        /// Each entry is wrapped in a new CmAnnotation built from the source entry, so the two
        /// collections never share a list.
        /// </summary>
        public CmAnnotations(CmAnnotations other)
        {
            foreach(CmAnnotation o in other._Variables)
                _Variables.Add( new CmAnnotation(o));
        }

        public int GetNumAnnotation()
        {
            return _Variables.Count;
        }

        /// <summary>
        /// The index is not checked here, so a value outside 0 to Count-1 makes the List indexer
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public CmAnnotation GetAt(int index)
        {
            return _Variables[index];
        }

        /// <summary>
        /// Removes only the first entry with this name and returns false when there is none; any
        /// later duplicates stay in the list.
        /// </summary>
        public bool RemoveAnnotation(string name)
        {
            for (int i = 0; i < _Variables.Count; i++)
            {
                if (_Variables[i]._Name == name)
                {
                    _Variables.RemoveAt(i);
                    return true;
                }
            }
            return false;                       
        }

        /// <summary>
        /// Returns true only when at least one entry was actually removed.
        /// </summary>
        public bool Clear()
        {
            if (_Variables.Count > 0)
            {
                _Variables.Clear();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the entry is created or its value changes, and false when the same
        /// value is already stored.
        /// </summary>
        public bool SetValue(string name, int value)
        {                        
            CmAnnotation a = Get(name);
            if (a == null) 
            {                
                AddAnnotation(name, value);
                return true;
            }
            else
            {
                if( a._Type != AnnotationType.Integer) throw new InvalidDataException();
                if (value == a._iValue) return false;
                else a._iValue = value;
                return true;
            }
        }

        public bool SetValue(string name, float value)
        {
            CmAnnotation a = Get(name);
            if (a == null) 
            {                
                AddAnnotation(name, value);
                return true;
            }
            else
            {
                if (a._Type != AnnotationType.Single) throw new InvalidDataException();
                // The stored double is cast back to float before comparing, so the equality test
                // runs in single precision.
                if (value == (float)a._dValue) return false;
                else a._dValue = value;
                return true;
            }
        }

        public bool SetValue(string name, double value)
        {
            CmAnnotation a = Get(name);
            if (a == null) 
            {                
                AddAnnotation(name, value);
                return true;
            }
            else
            {
                if (a._Type != AnnotationType.Double) throw new InvalidDataException();
                if (value == a._dValue) return false;
                else a._dValue = value;
                return true;
            }
        }

        public bool SetValue(string name, string value)
        {            
            CmAnnotation a = Get(name);
            if (a == null) 
            {                
                AddAnnotation(name, value);
                return true;
            }
            else
            {
                if (a._Type != AnnotationType.Text) throw new InvalidDataException();
                if (value == a._sValue) return false;
                else a._sValue = value;
                return true;
            }
        }

        /// <summary>
        /// The out value is set to 0 first, so callers see 0 whenever the method returns false.
        /// </summary>
        public bool GetValue(string name, out int value)
        {
            value = 0;
            CmAnnotation a = Get(name);
            if (a == null)
            {
                return false;
            }
            if (a._Type != AnnotationType.Integer)
            {
                return false;
            }

            value = a._iValue;
            return true;
        }
        /// <summary>
        /// Only entries tagged Single match; a Double entry with this name returns false rather
        /// than being converted.
        /// </summary>
        public bool GetValue(string name, out float value)
        {
            value = 0;
            CmAnnotation a = Get(name);
            if (a == null)
            {
                return false;
            }
            if (a._Type != AnnotationType.Single)
            {
                return false;
            }
            value = (float)a._dValue;
            return true;
        }
        public bool GetValue(string name, out double value)
        {
            value = 0;
            CmAnnotation a = Get(name);
            if (a == null)
            {
                return false;
            }
            if (a._Type != AnnotationType.Double)
            {
                return false;
            }
            value = a._dValue;
            return true;
        }

        /// <summary>
        /// On failure the out value is the empty string.
        /// </summary>
        public bool GetValue(string name, out string value)
        {
            value = "";
            CmAnnotation a = Get(name);
            if (a == null)
            {
                return false;
            }
            if (a._Type != AnnotationType.Text)
            {
                return false;
            }
            value = a._sValue;
            return true;
        }
        /// <summary>
        /// Returns the first entry whose name matches exactly, or null; this is the lookup behind
        /// every SetValue and GetValue.
        /// </summary>
        public CmAnnotation Get(string name)
        {       
            foreach( CmAnnotation annot in _Variables)
            {
                if (annot._Name == name)
                {
                    return annot;
                }
            }
            return null;
        }
        /// <summary>
        /// Appends a new CmAnnotation built from annot without checking for an existing name.
        /// </summary>
        public void AddAnnotation(CmAnnotation annot)
        {
            _Variables.Add(new CmAnnotation(annot));
        }

        /// <summary>
        /// This overload and the typed ones below append without a duplicate check; SetValue calls
        /// them only after Get found no entry.
        /// </summary>
        public void AddAnnotation(string name, int value)
        {
            _Variables.Add(new CmAnnotation(name, value));
        }
        public void AddAnnotation(string name, float value)
        {
            _Variables.Add(new CmAnnotation(name, value));
        }        
        public void AddAnnotation(string name, double value)
        {
            _Variables.Add(new CmAnnotation(name, value));
        }        
        public void AddAnnotation(string name, String value)
        {
            _Variables.Add(new CmAnnotation(name, value));
        }                      
    }
}
