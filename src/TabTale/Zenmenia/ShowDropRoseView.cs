/*
 * Drops roses under this object in response to the game data's rose signal, where the integer
 * selects an action. A value of 0 starts a coroutine that spawns a rose prefab every 0.1 to 0.5
 * seconds. A value of 1 clears the flag that keeps that loop running, and a value of 2 destroys
 * every child carrying a BoxCollider. Each rose is placed and turned at random, then moved by
 * LeanTween along a local spline that starts at a random point, arcs high and ends just above
 * ground in front of or behind its start. Each spline's points are stored in recordVecs.
 */
namespace TabTale.Zenmenia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using TabTale;
    using UnityEngine;
    using UnityEngine.UI;

    public class ShowDropRoseView : GameView
    {
        #region . Init
        [Inject]
        public GameData gameData { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
            gameData.showEffectRoseSingal.AddListener(ShowRoseEffectEvent);
            this.recordVecs = new List<List<Vector3>>();
        }

        protected override void OnUnRegister()
        {
            this.gameData.showEffectRoseSingal.RemoveListener(ShowRoseEffectEvent);
            base.OnUnRegister();
        }

        public GameObject rosePrefab;

        private bool isEffectShow = false;

        public float factor = 100;
        #endregion

        private void ShowRoseEffectEvent(int pShow)
        {
            // Values other than 0, 1 and 2 do nothing.
            switch (pShow)
            {
                case 0:
                    StartCoroutine(this.StartPlayRoseEffect());
                    break;
                case 1:
                    this.isEffectShow = false;
                    break;
                case 2:
                    // This destroys the whole GameObject of each collider found among this object
                    // and its children, for example spawned roses.
                    foreach (var obj in this.transform.GetComponentsInChildren<BoxCollider>())
                    {
                        Destroy(obj.gameObject);
                    }
                    break;
            }
        }

        private IEnumerator StartPlayRoseEffect()
        {
            this.isEffectShow = true;
            float nextRoseTime = 0;
            // The loop checks the flag once per frame, so a 1 signal stops spawning by the next
            // frame.
            while (this.isEffectShow)
            {
                if (nextRoseTime < Time.time)
                {
                    // The next spawn is scheduled 0.1 to 0.5 seconds ahead. Because nextRoseTime
                    // starts at 0, the first rose appears on the first pass.
                    nextRoseTime = Time.time + UnityEngine.Random.Range(0.1f, 0.5f);
                    CreateRose();
                    
                }
                yield return new WaitForEndOfFrame();
            }
        }

        private void CreateRose()
        {
            var curRose = Instantiate(this.rosePrefab);
            curRose.transform.SetParent(this.transform);
            // The rose is placed at a random local x between -1 and 1 under this transform.
            curRose.transform.localPosition = Vector3.right * UnityEngine.Random.Range(-1f, 1f);
            curRose.transform.LookAt(Vector3.up * UnityEngine.Random.Range(1, 1.8f));
            curRose.transform.localEulerAngles += Vector3.up * UnityEngine.Random.Range(0f, 180f);
            Vector3 startVec = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(0.2f, 1f), UnityEngine.Random.Range(-0.2f, 0f));
            // The end point sits at height 0.03, with z between -7 and -4.
            Vector3 endVec = new Vector3(UnityEngine.Random.Range(-1.5f, 1.5f), 0.03f, UnityEngine.Random.Range(-4f, -7));
            List<Vector3> listVecs = new List<Vector3>();
            listVecs.Add(startVec);
            // Both middle control points share this random height of 1.5 to 2.2, which gives the
            // arc its peak.
            float y = UnityEngine.Random.Range(1.5f, 2.2f);
            listVecs.Add(new Vector3((startVec.x - endVec.x) * 0.7f, y, (startVec.z + endVec.z) * 0.3f));
            listVecs.Add(new Vector3((startVec.x - endVec.x) * 0.3f, y, (startVec.z + endVec.z) * 0.7f));
            listVecs.Add(endVec);
            // The end point is added twice, so the spline ends on it.
            listVecs.Add(endVec);
            if (listVecs.Count < 4)
                return;

            this.recordVecs.Add(listVecs);
            // The flight takes a random 1 to 2 seconds along the local-space spline.
            LeanTween.moveSplineLocal(curRose, listVecs.ToArray(), UnityEngine.Random.Range(1.0f, 2.0f));
        }

        private List<List<Vector3>> recordVecs;

    }
}
