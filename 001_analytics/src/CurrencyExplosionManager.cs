/*
 * Spawns icon "explosions" and floating text by cloning hidden template UI handlers beside their
 * templates and playing translate animations toward a target. The public spawn methods start the
 * SpawnIcons coroutine. It clones one handler per icon, staggers their start delays, yields after
 * every even-indexed icon, and attaches per-icon and final callbacks. Live clones are tracked in
 * m_IconExplosionList, and each clone registers a callback that removes it from the list.
 * PurgeIcons destroys every tracked clone. A static singleton, set in Awake, is reached through
 * Get.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Newtonsoft.Json;
using UI;
using UnityEngine.Events;



    public class CurrencyExplosionManager : MonoBehaviour
    {
        public static readonly int CURRENCY_EXPLOSION_SIZE = 20;
        /// <summary>
        /// Once more than this many clones are tracked, each further spawn calls ForceAllEvents on
        /// the oldest entry before adding another.
        /// </summary>
        private const int MAX_EXPLOSION_COUNT = 6000;
        /// <summary>
        /// Range for the random amount added to each successive icon's start delay; with 20 icons
        /// the last gets at most 19 × 0.05 = 0.95 s of delay.
        /// </summary>
        private static readonly float ICON_EXPLOSION_STAGGERING_MIN = 0;
        private static readonly float ICON_EXPLOSION_STAGGERING_MAX = 0.05f;
        private static readonly float OVERMAX_CAPACITY_NOTIFICATION_DURATION = 3f;
        /// <summary>
        /// Set by the most recent Awake, and cleared in OnDestroy only if it still refers to the
        /// instance being destroyed.
        /// </summary>
        private static CurrencyExplosionManager s_Singleton = null;

        /// <summary>
        /// Template cloned for each icon; every clone is parented to this template's parent, and
        /// its child Image sprite is overwritten on each SpawnIcons call.
        /// </summary>
        public UITranslateToAnimationHandler m_IconExplosionSource = null;
        /// <summary>
        /// Template cloned as a UI proxy anchored to a 3D transform when an explosion starts from
        /// world space.
        /// </summary>
        public RectTransform m_IconExplosionFromSource = null;

        public UITranslateToAnimationHandler m_FloatingTextSource = null;

        public Image m_Flash = null;

        public Image m_DefaultImageObj = null;

        public AnimationCurve m_CurrencyCurve = null;

        public List<UITranslateToAnimationHandler> m_IconExplosionList = new List<UITranslateToAnimationHandler>();

        private Canvas m_Canvas;

        /// <summary>
        /// Yielded after every even-indexed icon, so the first icon appears alone and later icons
        /// appear two at a time, about 0.15 s apart.
        /// </summary>
        WaitForSeconds m_Wait = new WaitForSeconds(0.15f);

        /// <summary>
        /// Returns null before any instance has run Awake, or after the registered instance is
        /// destroyed.
        /// </summary>
        public static CurrencyExplosionManager Get()
        {
            return s_Singleton;
        }

        /// <summary>
        /// Each call clones the floating-text template beside the template and plays it once; the
        /// template must be assigned, because it is used here without a null check.
        /// </summary>
        public void SpawnFloatingText(int amount, Sprite iconSprite, Transform worldParent)
        {
            UITranslateToAnimationHandler floatingText = GameObject.Instantiate(m_FloatingTextSource) as UITranslateToAnimationHandler;
            floatingText.transform.SetParent(m_FloatingTextSource.transform.parent, false);
            floatingText.transform.localPosition = Vector3.zero;


            var animFrom = floatingText.GetAnimateFrom();
            // Zeroing the local position under worldParent puts the transform at that parent's
            // origin; the second SetParent keeps that world position while moving it back under
            // the clone.
            animFrom.SetParent(worldParent.transform, true);
            animFrom.localPosition = Vector3.zero;
            animFrom.SetParent(floatingText.transform, true);

            floatingText.GetComponentInChildren<Image>(true).sprite = iconSprite;

            floatingText.gameObject.SetActive(true);
            floatingText.PlayAnimation(true);
        }

        /// <summary>
        /// Uses the same coroutine as SpawnIconExplosion, but starts from a 3D transform, for which
        /// SpawnIcons builds an anchored UI proxy.
        /// </summary>
        public void SpawnIconExplosion3D(Transform animateFrom3D, RectTransform animateTo, Sprite iconSprite, int iconCount,
                                         UnityAction onSingleCompleteAction = null, UnityAction onFullCompleteAction = null)
        {
            StartCoroutine(SpawnIcons(null, animateFrom3D, animateTo, iconSprite, iconCount, onSingleCompleteAction, onFullCompleteAction));
        }
        
        public void SpawnIconExplosion(RectTransform animateFrom, RectTransform animateTo, Sprite iconSprite, int iconCount,
                                         UnityAction onSingleCompleteAction = null, UnityAction onFullCompleteAction = null)
        {
            StartCoroutine( SpawnIcons(animateFrom, null, animateTo, iconSprite, iconCount, onSingleCompleteAction, onFullCompleteAction));
        }

        /// <summary>
        /// Clones are created over several frames, so the final callbacks are attached only after
        /// the loop. With an iconCount of zero no handler exists, and onFullCompleteAction is never
        /// registered.
        /// </summary>
        private IEnumerator SpawnIcons(RectTransform animateFrom, Transform worldAnimateFrom, RectTransform animateTo, Sprite iconSprite, int iconCount,
                                       UnityAction onSingleCompleteAction = null, UnityAction onFullCompleteAction = null)
        {
            UIBaseAnimationHandler lastHandler = null;
            float startDelay = 0;
            RectTransform animFrom=null;

            // The template is shared, so an explosion from an earlier call that is still spawning
            // takes this new sprite for its remaining clones.
            var main = m_IconExplosionSource.GetComponentInChildren<Image>(true);
            main.sprite = iconSprite;

            if (m_Flash)
            {
                m_Flash.sprite = iconSprite;
            }

            var source = m_IconExplosionSource;
            if (worldAnimateFrom != null)
            {
                // One proxy serves every icon of this explosion and is anchored to the 3D
                // transform with zero offset.
                animFrom = (RectTransform)GameObject.Instantiate(m_IconExplosionFromSource);
                animFrom.transform.SetParent(source.transform.parent, false);
                animFrom.gameObject.AddComponent<UIWorldAnchor>().Anchor(worldAnimateFrom, Vector3.zero);
            }

            for (int i = 0; i < iconCount; i++)
            {
                UITranslateToAnimationHandler animationHandler = null;

                if (m_IconExplosionList.Count > MAX_EXPLOSION_COUNT)
                {
                    m_IconExplosionList[0].ForceAllEvents();
                }
                animationHandler = (GameObject.Instantiate(source)as UITranslateToAnimationHandler);
                m_IconExplosionList.Add(animationHandler);
                animationHandler.transform.SetParent(source.transform.parent, false);
                animationHandler.SetStartDelay(startDelay);

                // A world source takes precedence over a RectTransform source; when both are null,
                // no animate-from is set here.
                if (worldAnimateFrom != null)
                {
                    animationHandler.SetAnimateFrom(animFrom);
                }
                else if(animateFrom!=null)
                {
                    animationHandler.SetAnimateFrom(animateFrom);
                }

                animationHandler.SetAnimateTo(animateTo);
                animationHandler.AddAnimationEvent(-1, onSingleCompleteAction);
                // The handler variable is declared inside the loop, so each lambda captures its
                // own clone and removes only that clone from the list.
                animationHandler.AddAnimationEvent(-1, () => {
                    m_IconExplosionList.Remove(animationHandler);
                } );
                animationHandler.gameObject.SetActive(true);
                animationHandler.PlayAnimation(true);
                
                lastHandler = animationHandler;

                // Icon i gets the sum of i random increments, so its delay grows along the
                // sequence, on top of the frame-spread from the yields.
                startDelay += UnityEngine.Random.Range(ICON_EXPLOSION_STAGGERING_MIN, ICON_EXPLOSION_STAGGERING_MAX);

                if (i % 2 == 0)
                {
                    yield return m_Wait;
                }
            }
            //End Complete Callback
            if (lastHandler != null)
            {
                if (onFullCompleteAction != null)
                {
                    // Attached to the last clone, which has the largest start delay.
                    lastHandler.AddAnimationEvent(-1, onFullCompleteAction);
                }

                if (worldAnimateFrom != null)
                {
                    // The shared world proxy is destroyed only when the last clone's events run,
                    // since every clone animates from it.
                    lastHandler.AddAnimationEvent(-1, () => {
                        Destroy(animFrom.gameObject);
                    });
                }
            }
        }

        /// <summary>
        /// Takes only a RectTransform source; the world-source path is reached through
        /// SpawnIconExplosion3D.
        /// </summary>
        public void SpawnCurrencyExplosion(RectTransform animateFrom, RectTransform target, Sprite icon,
                                           int splosionCount, UnityAction onSingleCompleteAction = null, UnityAction onCompleteAction = null)
        {
            SpawnCurrencyExplosionInternal(animateFrom, null, target, icon, splosionCount, onSingleCompleteAction, onCompleteAction);
        }

        /// <summary>
        /// Takes entries from the end and removes each from the list before destroying its object.
        /// </summary>
        public void PurgeIcons()
        {
            if (m_IconExplosionList != null)
            {
                while (m_IconExplosionList.Count > 0)
                {
                    var obj = m_IconExplosionList[m_IconExplosionList.Count - 1].gameObject;
                    m_IconExplosionList.RemoveAt(m_IconExplosionList.Count - 1);
                    Destroy(obj);
                }
            }
        }


        void SpawnCurrencyExplosionInternal(RectTransform animateFrom, Transform worldAnimateFrom, RectTransform target, Sprite icon, 
                                            int splosionCount, UnityAction onSingleCompleteAction = null, UnityAction onCompleteAction = null)
        {
            //Spawn Icons
            StartCoroutine( SpawnIcons(animateFrom, worldAnimateFrom, target, icon, splosionCount, onSingleCompleteAction, onCompleteAction));
            
        }

        private void Awake()
        {
            // The most recent instance to wake replaces any earlier singleton;
            // m_IconExplosionSource must be assigned, since it is used without a check.
            s_Singleton = this;
            //Ensure disabled by default
            m_IconExplosionSource.gameObject.SetActive(false);
            if (m_FloatingTextSource != null)
            {
                m_FloatingTextSource.gameObject.SetActive(false);
            }
        }
        
        private void OnDestroy()
        {
            // The instance-ID check stops an instance whose singleton slot was taken by a later
            // one from clearing that newer reference.
            if (s_Singleton != null && s_Singleton.GetInstanceID() == GetInstanceID())
            {
                s_Singleton = null;
            }
        }
    }
