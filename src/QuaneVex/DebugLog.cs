/*
 * Keeps up to 30 recent log strings in a shared linked list, with the newest first. Because of the
 * Conditional attributes, calls to these methods are removed at compile time unless
 * DRAVATRO_CHEATMENUS is defined.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace QuaneVex
{
    public class DebugLog : MonoBehaviour
    {
        public static LinkedList<string> m_Logs = new LinkedList<string>();
        private const int m_MaxLog = 30;

        private GUIStyle m_Style;
        private static bool m_IsPlaying;

        [Conditional("DRAVATRO_CHEATMENUS")]
        public static void Clear()
        {
            m_Logs.Clear();
        }

        [Conditional("DRAVATRO_CHEATMENUS")]
        public static void Log(string i_Log)
        {
            // When the list is full, the oldest node at the tail is reused for the new message and
            // moved to the head. The list stays at 30 entries and no new node is allocated.
            if (m_Logs.Count >= m_MaxLog)
            {
                var l_Tmp = m_Logs.Last;
                m_Logs.RemoveLast();
                l_Tmp.Value = i_Log;
                m_Logs.AddFirst(l_Tmp);
            }
            else
            {
                m_Logs.AddFirst(new LinkedListNode<string>(i_Log));
            }
        }

        [Conditional("DRAVATRO_CHEATMENUS")]
        public static void Log(object ao_Object)
        {
            if (m_IsPlaying == false)
            {
                return;
            }

            if (ao_Object == null)
            {
                return;
            }

            if (ao_Object.GetType() != typeof(string))
            {
                return;
            }
        }
    }
}
