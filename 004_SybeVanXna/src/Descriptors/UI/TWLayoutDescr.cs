/*
 * Holds a UI layout as a set of named states kept in two forms: a string-keyed dictionary, and a
 * doubly linked chain through each state's PrevState and NextState. AddState and RemoveState keep
 * the two in step, linking a new state after LastState and splicing a removed one out.
 * LoadFromFile rebuilds everything from a ui/states XML file and links states in the file's
 * element order. SaveToFile writes them in the dictionary's value order. Both record the path in
 * Filename only when they succeed, and a new instance already holds one state named Initial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SybeVan.Xna.Descriptors.UI
{
  public class TWLayoutDescr : TWBaseDescriptor
  {
    #region Members
    /// <summary>
    /// Keyed by state name. The chain links live on the states themselves, so a dictionary swapped
    /// in through UIStates brings whatever links its states already carry.
    /// </summary>
    protected TWDictionary<TWLayoutStateDescr> m_UIStates = new TWDictionary<TWLayoutStateDescr>();

    public string Filename = "";
    #endregion

    #region Properties
    public TWDictionary<TWLayoutStateDescr> UIStates
    {
      get
      {
        return m_UIStates;
      }
      set
      {
        m_UIStates = value;
      }
    }

    /// <summary>
    /// Null when there are no states. Otherwise it is the first value in the dictionary's
    /// enumeration, not found by walking PrevState links.
    /// </summary>
    public TWLayoutStateDescr FirstState
    {
      get
      {
        if (m_UIStates.Count == 0)
        {
          return null;
        }
        else
        {
          return m_UIStates.Values.First();
        }
      }
    }

    /// <summary>
    /// AddState and LoadFromFile take this as the tail to link the next state after.
    /// </summary>
    public TWLayoutStateDescr LastState
    {
      get
      {
        if (m_UIStates.Count == 0)
        {
          return null;
        }
        else
        {
          return m_UIStates.Values.Last();
        }
      }
    }
    #endregion

    #region Constructors
    public TWLayoutDescr()
    {
      // Every new layout starts with this single state, so FirstState and LastState are non-null
      // until it is removed.
      this.AddState( "Initial" );
    }
    #endregion

    #region Methods
    /// <summary>
    /// Returns null and changes nothing when the name is already taken. Otherwise the new state
    /// becomes the tail: after Initial, AddState("Menu") gives Initial.NextState == Menu and
    /// Menu.PrevState == Initial.
    /// </summary>
    public TWLayoutStateDescr AddState( string p_StateName )
    {
      TWLayoutStateDescr newState = null;

      if( m_UIStates.ContainsKey( p_StateName ) == false ) // FC
      {
        newState = new TWLayoutStateDescr();
        // LastState is read before the dictionary insert below, so it still yields the old tail
        // and not the new state.
        if( LastState != null ) // FC
        {
          newState.PrevState = LastState;
          LastState.NextState = newState;
        }

        newState.Name = p_StateName;
        m_UIStates[p_StateName] = newState;
      }

      return newState;
    }

    /// <summary>
    /// Joins the state's neighbours to each other, then drops it from the dictionary, and returns
    /// false for an unknown name. The removed state's own PrevState and NextState stay set.
    /// </summary>
    public bool RemoveState( string p_StateName )
    {
      bool retVal = false;
      if( m_UIStates.ContainsKey( p_StateName ) == true ) // FC
      {
        if( m_UIStates[p_StateName].PrevState != null ) // FC
        {
          m_UIStates[p_StateName].PrevState.NextState = m_UIStates[p_StateName].NextState;
        }

        if( m_UIStates[p_StateName].NextState != null ) // FC
        {
          m_UIStates[p_StateName].NextState.PrevState = m_UIStates[p_StateName].PrevState;
        }

        retVal = m_UIStates.Remove( p_StateName );
      }

      return retVal;
    }


    public bool LoadFromFile(string p_FileName)
    {
      bool retVal = true;

      // Clears the base descriptor and the states, so the file's states are linked in its order.
      this.Clear();
      m_UIStates.Clear();

      try
      {
        XmlDocument doc = new XmlDocument();
        // With no resolver, external resources referenced by the file, such as a DTD, are not
        // fetched.
        doc.XmlResolver = null;
        doc.Load(p_FileName);

        // Only the first ui/states element is read. Without it the loop never runs, and the result
        // is an empty layout that still reports success.
        XmlElement node = doc.SelectSingleNode("ui/states") as XmlElement;

        // Comments and other nodes between the states are passed over.
        if( node != null ) // FC
        {
          node = node.SelectSingleNode("*") as XmlElement;
        }

        while( node != null )
        {
          TWLayoutStateDescr newState = new TWLayoutStateDescr();

          // A state whose LoadFromNode returns false is skipped and is neither stored nor linked.
          if (newState.LoadFromNode(node))
          {
            //Add this state
            TWLayoutStateDescr prev = this.LastState;

            // A name that stands twice in the file replaces the stored state, but the state it
            // replaces stays linked in the chain.
            if( m_UIStates.ContainsKey( newState.Name ) == true ) // FC
              m_UIStates[ newState.Name ] = newState;
            else
              m_UIStates.Add(newState.Name, newState);

            newState.PrevState = prev;
            // prev is null for the first state.
            if( prev != null ) // FC
              prev.NextState = newState;
          }

          // Steps to the next sibling element, or null after the last, which ends the loop.
          node = node.SelectSingleNode("following-sibling::*") as XmlElement;
        }

        Filename = p_FileName;
      }
      catch (System.Exception ex)
      {
        // On any exception, the states read before the failure stay loaded and Filename keeps its
        // old value.
        TWObject.Logs.TraceError("Could not load from " + p_FileName + "\n" + ex.Message);
        retVal = false;
      }

      return retVal;
    }

    public bool SaveToFile(string p_FileName)
    {
      bool retVal = true;

      try
      {
        XmlDocument doc = new XmlDocument();
        XmlElement element = doc.CreateElement("ui");
        doc.AppendChild(element);

        element = doc.CreateElement("states");
        doc.DocumentElement.AppendChild(element);

        // Written in dictionary order, which LoadFromFile then turns into chain order. A state
        // whose SaveToNode returns false is left out of the file.
        foreach (TWLayoutStateDescr state in m_UIStates.Values)
        {
          XmlElement item = doc.CreateElement("state");
          if (state.SaveToNode(item))
          {
            element.AppendChild(item);
          }
        }

        doc.Save(p_FileName);
        Filename = p_FileName;
      }
      catch (System.Exception ex)
      {
        TWObject.Logs.TraceError("Could not save to " + p_FileName + "\n" + ex.Message);
        retVal = false;
      }

      return retVal;
    }



    #endregion
  }
}
