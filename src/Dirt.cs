/*
 * Implements a dirt tile in the jewel grid with two hit points. The first hit shows a crack and
 * the second destroys the tile; each hit spawns a pooled dust effect and plays a sound on the dirt
 * audio channel. PoolManager.RefreshDirts is called after each change. RefreshSprite picks one of
 * sixteen edge sprites according to which of the four neighbours are live dirt, so touching dirt
 * tiles draw as one shape.
 */
using UnityEngine;

public class Dirt : Jewel {
    public GameObject DestroyEffect;
    public Sprite[] DustSprites;
    public GameObject Crack;
    public SpriteRenderer dustSpriteRenderer;
    /// <summary>
    /// Any value other than 2 is treated as the final hit.
    /// </summary>
    public int HitPoints = 2;

    public AudioClip HitSound;
    public AudioClip CrackSound;
    public override void AddShatterEffect() {
        if (DestroyEffect) {
            // Once detached, the effect no longer follows this tile and is not deactivated along
            // with it.
            DestroyEffect.transform.parent = null;
            DestroyEffect.SetActive(true);
        }
    }

    public override void OnHit(Jewel target, float delay) {
        if (HitPoints == 2) {
            Crack.SetActive(true);
            HitPoints = 1;
            GameObject _effect = PoolManager.current.GetPooledDustEffect();
            if (_effect) {
                _effect.transform.position = MyTransform.position;
                _effect.SetActive(true);
            }
            SoundManager.current.PlayOnAudioSource(HitSound, (int)AudioChannel.Dirt);
            PoolManager.current.RefreshDirts();
            // The first hit returns here, so the tile stays and is not marked destroyed.
            return;
        } else {
            // This guard makes any repeated final hit do nothing, so the effect and sound play
            // once.
            if (IsDestroyed) return;
            if (IsDirt) {
                IsDestroyed = true;
                // Unity cannot start a coroutine on an inactive object, so the hit animation is
                // skipped then, while the dust and sound still play.
                if (gameObject.activeInHierarchy) {
                    StartCoroutine(OnHitEffect(target, delay));
                }
                GameObject _effect = PoolManager.current.GetPooledDustEffect();
                if (_effect) {
                    _effect.transform.position = MyTransform.position;
                    _effect.SetActive(true);
                }
                SoundManager.current.PlayOnAudioSource(CrackSound, (int)AudioChannel.Dirt);
            }
        }

        PoolManager.current.RefreshDirts();
    }

    protected override void OnLanded() {
        PoolManager.current.RefreshDirts();
    }

    public override void RefreshSprite() {
        // Only landed tiles choose a sprite; OnLanded calls RefreshDirts once the tile settles.
        if (!IsLanded) return;
        // Row + 1 is treated as south, so rows count downward.
        Jewel _south = PoolManager.current.GetJewelAtLocation(column, row + 1);
        Jewel _west = PoolManager.current.GetJewelAtLocation(column - 1, row);
        Jewel _east = PoolManager.current.GetJewelAtLocation(column + 1, row);
        Jewel _north = PoolManager.current.GetJewelAtLocation(column, row - 1);

        // Each flag is true when that side is open, meaning no live dirt tile borders it; a
        // destroyed dirt neighbour counts as open.
        bool _isSouth = true;
        bool _isNorth = true;
        bool _isEast = true;
        bool _isWest = true;

        if (_south && _south.IsDirt && !_south.IsDestroyed) _isSouth = false;
        if (_north && _north.IsDirt && !_north.IsDestroyed) _isNorth = false;
        if (_west && _west.IsDirt && !_west.IsDestroyed) _isWest = false;
        if (_east && _east.IsDirt && !_east.IsDestroyed) _isEast = false;
        
        

        // The four flags choose an index into DustSprites, which needs at least 16 entries. All
        // sides open gives 0 and all closed gives 15; live dirt only to the west gives 2.
        if (_isSouth) {
            if (_isNorth) {
                if (_isEast && _isWest) {
                    dustSpriteRenderer.sprite = DustSprites[0];
                }
                else if (!_isWest && _isEast) {
                    dustSpriteRenderer.sprite = DustSprites[2];
                }
                else if (_isWest && !_isEast) {
                    dustSpriteRenderer.sprite = DustSprites[3];
                } else {
                    dustSpriteRenderer.sprite = DustSprites[5];
                }
            }else {
                if (_isEast && _isWest) {
                    dustSpriteRenderer.sprite = DustSprites[4];
                } else if (!_isWest && _isEast) {
                    dustSpriteRenderer.sprite = DustSprites[8];
                } else if (_isWest && !_isEast) {
                    dustSpriteRenderer.sprite = DustSprites[7];
                } else {
                    dustSpriteRenderer.sprite = DustSprites[11];
                }
            }
        } else {
            if (_isNorth) {
                if (_isEast && _isWest) {
                    dustSpriteRenderer.sprite = DustSprites[1];
                }
                else if (!_isWest && _isEast) {
                    dustSpriteRenderer.sprite = DustSprites[10];
                } else if (_isWest && !_isEast) {
                    dustSpriteRenderer.sprite = DustSprites[9];
                } else {
                    dustSpriteRenderer.sprite = DustSprites[12];
                }
            } else {
                if (_isEast && _isWest) {
                    dustSpriteRenderer.sprite = DustSprites[6];
                } else if (!_isWest && _isEast) {
                    dustSpriteRenderer.sprite = DustSprites[14];
                } else if (_isWest && !_isEast) {
                    dustSpriteRenderer.sprite = DustSprites[13];
                } else {
                    dustSpriteRenderer.sprite = DustSprites[15];
                }
            }
        }
    }
}
