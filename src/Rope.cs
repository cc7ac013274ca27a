/*
 * Configures one rope segment on a grid cell and plays its swing animations. Init records the cell
 * and scans allRopes for adjacent segments along the rope's axis. It shows a knot on each side
 * that has a neighbour and a loose end on each side that does not. Awake caches the Animator,
 * which SwingRight and SwingLeft trigger along with the swing sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class Rope : MonoBehaviour {
    public int Column;
    public int Row;

    public bool IsHorizontal = true;

    public GameObject RightEnd;
    public GameObject LeftEnd;

    public GameObject RightKnot;
    public GameObject LeftKnot;

    private Animator _anim;

    public AudioClip SwingSound;
    public void Init(bool _isHorizontal, int _column, int _row, List<DropLocation> allRopes) {
        IsHorizontal = _isHorizontal;
        bool _hasLeftNeighbour = false;
        bool _hasRightNeighbour = false;
        Column = _column;
        Row = _row;

        if (_isHorizontal) {
            // A horizontal neighbour must share the row and differ by exactly one column;
            // duplicate entries in the list change nothing.
            for (int i = 0; i < allRopes.Count; i++) {
                if (allRopes[i].column == _column - 1 ) {
                    if (allRopes[i].row == _row) {
                        _hasLeftNeighbour = true;
                    }
                }
                if (allRopes[i].column == _column + 1 ) {
                    if (allRopes[i].row == _row) {
                        _hasRightNeighbour = true;
                    }
                }
            }
        } else {
            // For a vertical rope, the segment at row + 1 counts as the left neighbour and the one
            // at row - 1 as the right.
            for (int i = 0; i < allRopes.Count; i++) {
                if (allRopes[i].column == _column) {
                    if (allRopes[i].row == _row + 1) {
                        _hasLeftNeighbour = true;
                    }
                }
                if (allRopes[i].column == _column) {
                    if (allRopes[i].row == _row - 1) {
                        _hasRightNeighbour = true;
                    }
                }
            }
        }

        // Exactly one of end and knot is active on each side: a rope with a segment only on its
        // left shows a left knot and a right end.
        if (_hasLeftNeighbour) {
            LeftEnd.SetActive(false);
            LeftKnot.SetActive(true);
        } else {
            LeftEnd.SetActive(true);
            LeftKnot.SetActive(false);
        }
        if (_hasRightNeighbour) {
            RightEnd.SetActive(false);
            RightKnot.SetActive(true);
        } else {
            RightEnd.SetActive(true);
            RightKnot.SetActive(false);
        }
    }

    void Awake() {
        _anim = GetComponent<Animator>();
    }
    public void SwingRight() {
        _anim.SetTrigger("SwingRight");
        SoundManager.current.PlaySound(SwingSound);
    }

    public void SwingLeft() {
        _anim.SetTrigger("SwingLeft");
        SoundManager.current.PlaySound(SwingSound);
    }
}
