using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class empowers a UIInteractiveObject to have a dynamically selectable set of navigation candidates in every direction,
/// this will be used for doing non-Unity-default navigation that is required for controller navigation of wonky dynamic UI 
/// arrangements like the Inventory Screen.  This matrix does continuously-updated candidate pruning and legacy candidate cleanup
/// to ensure you will always be able to select a valid navigation candidate that you should be able to select, and it handles
/// missing candidates in the list and discovering which direction a child object is in with respect to its parent container.
/// </summary>
public class UINavigationMatrix<T> where T : MonoBehaviour 
{
    #region Members
    /// <summary>
    /// There is one list per direction, indexed by (int)direction. This relies on the direction
    /// values running from 0 to count-1.
    /// </summary>
    private List<T>[] m_navCandidates = UtilityMethods.CreatePopulatedArray( Enum.GetValues( typeof( TMCUINavigationDirection ) ).Length, () => { return new List<T>(); } );

    private List<T>.Enumerator m_listIterator;
    #endregion //Members

    #region API
    /// <summary>
    /// Clears all alternate selection candidates
    /// </summary>
    public void ClearAllNavigationCandidates()
    {
        int numCandidateLists = Enum.GetValues( typeof( TMCUINavigationDirection ) ).Length;

        for( int iNavCandidateList = 0; iNavCandidateList < numCandidateLists; ++iNavCandidateList )
        {
            m_navCandidates[iNavCandidateList].Clear();
        }
    }

    /// <summary>
    /// Clears a specific set of alternate selection candidates
    /// </summary>
    public void ClearNavigationCandidates( TMCUINavigationDirection direction )
    {
        m_navCandidates[(int)direction].Clear();
    }
    
    /// <summary>
    /// Duplicates are ignored, so a candidate appears at most once per direction.
    /// </summary>
    public void AddNavigationCandidate( TMCUINavigationDirection uiNavDirection, T candidate )
    {
        List<T> candidateList = m_navCandidates[(int)uiNavDirection];

        if( !candidateList.Contains( candidate ) )
        {
            candidateList.Add( candidate );
        }
    }
    
    /// <summary>
    /// This removes only the first match and does nothing if the candidate is absent.
    /// </summary>
    public void RemoveNavigationCandidate( TMCUINavigationDirection uiNavDirection, T candidate )
    {
        List<T> candidateList = m_navCandidates[(int)uiNavDirection];
        candidateList.Remove( candidate );
    }

    /// <summary>
    /// Figure out which alternate selection candidate we should select in the Specified direction from the 
    /// current alternate selection candidate.  Skips the current selection and disabled candidates, and prunes
    /// a missing candidate out of the list
    /// </summary>
    public T GetNavigationCandidate( T current, TMCUINavigationDirection uiNavDirection )
    {
        T candidate = null;
        int iDeactivatedElement = -1;
        int iIteratedCandidate = -1;
        bool anySelectableCandidateFound = false;

        List<T> candidateList = m_navCandidates[(int)uiNavDirection];

        m_listIterator = candidateList.GetEnumerator();

        while( m_listIterator.MoveNext() )
        {
			T currentCandidate = m_listIterator.Current;
            iIteratedCandidate++;

            // Deal with null references.. this list cannot have null references in the middle of it because that corrupts the position
            // of the remaining elements in the list, so any null references must be removed by the candidate retrieval
            if ( currentCandidate == null )
            {
                // Only the last destroyed index is kept, so at most one entry is pruned per call.
                iDeactivatedElement = iIteratedCandidate;
                continue;
            }
            // Deal with current selectionn
            else if ( currentCandidate == current )
            {
                continue;
            }
            // Deal with disabled game objects
            else if ( currentCandidate.gameObject.activeInHierarchy == false )
            {
                continue;
            }

            candidate = currentCandidate;
            anySelectableCandidateFound = true;
            break;
        }

        // There were missing candidates and none of the others worked as adequate replacements, so let's remove the deactivated 
        // candidate from the option array
        if ( anySelectableCandidateFound == false && iDeactivatedElement != -1 )
        {
            // The removal happens after enumeration ends. Changing the list mid-enumeration would
            // throw InvalidOperationException.
            candidateList.RemoveAt( iDeactivatedElement );
        }

        return candidate;
    }
    #endregion //API
}
