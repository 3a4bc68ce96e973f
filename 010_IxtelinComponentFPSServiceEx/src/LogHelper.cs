/*
 * Renders any object as an indented text dump for logging by walking its public properties with
 * reflection, recursing into nested objects and collections. The public GetObjectInfo stores the
 * root in currentObj, runs the private recursive overload from depth 0 and clears the field
 * afterwards. While descending, the recursion swaps currentObj to each child, so a property equal
 * to, or of the same type as, the object being walked is printed with ToString instead of
 * followed. Simple values end the walk through ReturnNow, and indentation is built from repeated
 * six-dash spans.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ixtelin.Component.FPSServiceEx
{
    public class LogHelper
    {
        object currentObj;
        readonly string StringSpan = "------";

        /// <summary>
        /// Depth past which nested property values are printed with ToString and a limit note
        /// rather than expanded; the constructor accepts only 0 to 10.
        /// </summary>
        private int _maxDeep = 5;

        public LogHelper() { }

        public LogHelper(int maxDeep)
        {
            if (maxDeep < 0 || maxDeep > 10)
                throw new ArgumentOutOfRangeException();

            _maxDeep = maxDeep;
        }

        /// <summary>
        /// Synchronized locks on this instance because every call shares and overwrites the
        /// currentObj field; any exception from the walk, such as one thrown by a property getter,
        /// is returned as a message instead of propagating.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public System.String GetObjectInfo(System.Object o)
        {
            currentObj = o;
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine();
                sb.AppendLine(GetObjectInfo(o, 0));
                sb.AppendLine();
                return sb.ToString();
            }
            catch (System.Exception ex)
            {
                return "GetObjectInfo 出现异常所以数据丢失" + ex;
            }
            finally
            {
                currentObj = null;
            }
        }

        private System.String GetObjectInfo(System.Object o, int deep)
        {
            if (o == null) return null;

            System.Text.StringBuilder sb = null;
            System.String result;
            if (ReturnNow(o, out result)) return result;

            System.Reflection.PropertyInfo[] infos;

            // Collections list each element's dump followed by a line like ------Index:0; strings
            // never reach here because ReturnNow handles them first, and an empty collection
            // yields just a line break.
            if (o is System.Collections.IEnumerable)
            {
                System.Collections.IEnumerable iEnumerable = o as System.Collections.IEnumerable;
                if (iEnumerable == null) return null;
                sb = new System.Text.StringBuilder();
                sb.AppendLine();
                int j = 0;
                var iEnumerator = iEnumerable.GetEnumerator();

                bool hasMoveNext = true;

                hasMoveNext = iEnumerator.MoveNext();
                while (hasMoveNext)
                {
                    sb.Append(GetObjectInfo(iEnumerator.Current, deep + 1));
                    System.String span = String.Format("{0}Index:{1}", StringSpan, j);
                    if (iEnumerator.Current is IEnumerable && !(iEnumerator.Current is string))
                        sb.AppendLine();
                    sb.Append(span);
                    j++;
                    hasMoveNext = iEnumerator.MoveNext();
                    if (hasMoveNext)
                        sb.AppendLine();
                    else
                        break;
                }

                return sb.ToString();
            }
            else
            {
                infos = o.GetType().GetProperties();

                sb = new System.Text.StringBuilder();
                // Trace from deep 0: the type name gets no dashes, the opening brace one span, the
                // properties two spans, and the closing brace one span after --deep; a nested
                // value is walked at deep + 1, which is 3.
                sb.Append(GetSpanString(deep++));
                sb.AppendLine(o.GetType().ToString());
                sb.Append(GetSpanString(deep++));
                sb.AppendLine("{");

                foreach (System.Reflection.PropertyInfo info in infos)
                {
                    System.String name = info.Name;
                    System.String key = info.PropertyType.FullName;
                    System.Object value = info.GetValue(o, null);

                    if (value == null)
                        value = "null";
                    else if (!(value is string))
                    {
                        // Comparing with currentObj, both by reference and by type, stops endless
                        // recursion through properties that point back to the object being walked.
                        if (value == currentObj)
                        {
                            value = value.ToString() + " Same obj limit";
                        }
                        else if (value.GetType() == currentObj.GetType())
                        {
                            value = value.ToString() + " Same obj limit";
                        }
                        else if (deep > _maxDeep)
                        {
                            value = string.Format("{0} Max limit{1}", value.ToString(), _maxDeep);
                        }
                        else
                        {
                            // currentObj is restored after the child, so later sibling properties
                            // are compared against this object again.
                            var parentObj = currentObj;
                            currentObj = value;
                            value = GetObjectInfo(value, deep + 1);
                            currentObj = parentObj;
                        }
                    }

                    sb.Append(GetSpanString(deep));
                    sb.AppendLine(String.Format("{0}({1}):{2}", name, key, value.ToString()));
                }

                if(String.IsNullOrEmpty(sb.ToString())) sb.Append(o.ToString());
                sb.Append(GetSpanString(--deep));
                sb.Append("}");

                return sb.ToString();
            }

        }

        private System.Boolean ReturnNow(System.Object o, out System.String result)
        {
            result = null;

            // Only these types count as leaf values; other primitives such as decimal or byte fall
            // through to the property walk.
            if (o is System.Int16 ||
                o is System.Int32 ||
                o is System.Int64 ||
                o is System.Double ||
                o is System.Single ||
                o is System.Boolean ||
                o is System.String ||
                o is System.Guid ||
                o is System.DateTime ||
                o is System.Enum) 
            {
                result = o.ToString();
                return true;
            }

            return false;
        }


        private System.String GetSpanString(System.Int32 count)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < count; i++) sb.Append(StringSpan);
            return sb.ToString();
        }
    }
}
