/*
 * Strange IoC commands that apply a preset design to a game character: dress it in configured
 * clothes, push face-morph values, tint its skin with a color or swap its skin textures. Each
 * command takes a character type and a GameCharacterController by injection and returns early,
 * logging an error, when the controller's mCharacterTrans is null (the dress command has no such
 * check). The dress command can replace the preset clothing list with a saved record and stays
 * retained until every requested cloth reports ready. The signal classes declare payloads whose
 * type parameters match the values the commands receive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using UnityEngine;
using TabTale;


namespace TabTale.Zenmenia
{
	public class GameDesignDressCommand : Command
	{
        [Inject]
        public GameCharacterTypes characterType { get; set; }

        [Inject]
        public GameCharacterController curCharacterController { get; set; }

        [Inject]
        public bool isRecordData { get; set; } 

        [Inject]
        public ItemConfigModel itemConfigModel { get; set;}

        [Inject]
        public RequestClothAssetBundleSignal requestClothAssetBundleSignal { get; set; }
        
        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }


		public override void Execute ()
		{
			Debug.LogError ( "type : " + characterType);
            // Retain keeps this command alive after Execute returns; the coroutine started below
            // calls Release once the clothes are ready, so the command finishes asynchronously.
            Retain();
	        // The preset list is the default; it is used as is when isRecordData is false or when
	        // no record of the matching kind exists.
	        string [] clothingConfigList = gameData.GameDesignDressInfos(characterType);

            // The saved record of the character's own kind is read: the girl record for a girl,
            // the boy record for a boy.
            if(isRecordData)
            {
                // A record whose type is None counts as absent, so the preset list stays.
                // Otherwise the recorded clothes replace it and curRole takes the recorded type,
                // which may differ from the injected characterType.
                if(characterType < GameCharacterTypes.Boy1 && recordStateModel.GetCharacterRecordData.GetRecordCharacterType() != GameCharacterTypes.None)
                {
                    clothingConfigList = recordStateModel.GetCharacterRecordData.GetRecordClothesList().ToArray();
                    gameData.curRole = recordStateModel.GetCharacterRecordData.GetRecordCharacterType();
                }

                // The boy branch mirrors the girl branch but updates curBoyRole, so a girl record
                // never changes the boy role.
                if(characterType >= GameCharacterTypes.Boy1 && recordStateModel.GetBoyCharacterRecordData.GetRecordBoyCharacterType() != GameCharacterTypes.None)
                {
                    clothingConfigList = recordStateModel.GetBoyCharacterRecordData.GetRecordClothesList().ToArray();
                    gameData.curBoyRole = recordStateModel.GetBoyCharacterRecordData.GetRecordBoyCharacterType();
                }
            }  

            // Called before any cloth request of this batch.
            curCharacterController.ClearDressupStatusRef();
            // Each entry is requested once, in list order; an empty list requests nothing, and the
            // coroutine then waits only for IsAllClothReady to become true.
            for (int i = 0; i < clothingConfigList.Length; i++)
	        {
                curCharacterController.RequestNewClothByDesign(clothingConfigList[i], false);
	        }
	        // The coroutine runs on the controller's MonoBehaviour, since a Command cannot host
	        // coroutines itself.
	        curCharacterController.StartCoroutine(AllDressReady());
		}

		/// <summary>
		/// Checks IsAllClothReady once per frame and releases the retained command the first time
		/// it is true; if it never becomes true, the command is never released.
		/// </summary>
		private IEnumerator AllDressReady ()
		{
            while(!curCharacterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }
            Release();
		}
	}

	public class GameDesignDressSignal : Signal<GameCharacterTypes,GameCharacterController,bool>
	{

	}
	
	public class GameDesignFaceliftCommand : Command
	{
        [Inject]
        public GameCharacterTypes characterType { get; set; }
        
        [Inject]
        public GameData GameData { get; set; }

        [Inject]
        public GameMegaMorphSignal gameMegaMorphSignal { get; set;}

        [Inject]
        public GameCharacterController CurCharacterController{ get;set; }

		public override void Execute ()
		{	
			Debug.LogWarning("design face lift : " + characterType);
            if(CurCharacterController.mCharacterTrans == null)
            {
                Debug.LogError("character is null");    
                return;
            }
            // Each morph type maps to an array of values, and every element is sent with its array
            // index, e.g. Head → [0.2, 0.5] dispatches (controller, Head, 0, 0.2) and then
            // (controller, Head, 1, 0.5).
            foreach(KeyValuePair<RoleMegaTypes,float[]> item in GameData.GameDesignFaceliftInfos(characterType))
            {
                for(int i = 0; i < item.Value.Length;i ++)
                {
                    gameMegaMorphSignal.Dispatch(CurCharacterController, item.Key,i,item.Value[i]);
                }
            }
		}
	}
    /// <summary>
    /// /用颜色去替换角色的皮肤
    /// </summary>
    public class GameDesignSkinColorByColorCommand : Command
    {
        /// <summary>
        /// Matched against lower-cased object names, so "Body_Main" qualifies through "body_main".
        /// </summary>
        private static string _headKey = "head_";
        private static string _bodyKey = "body_";

        [Inject]
        public GameCharacterTypes characterType { get; set; }
        
        [Inject]
        public GameCharacterController curCharacterController { get; set; }
    
        [Inject]
        public GameData gameData { get; set; }

        public override void Execute()
        {
            if(curCharacterController.mCharacterTrans == null)
            {
                Debug.LogError("character is null");    
                return;
            }
             
            // GetComponentsInChildren covers the whole hierarchy under the character, including
            // nested clothing objects, as long as they are active.
            SkinnedMeshRenderer[] tSkinnedMeshRendererArray = curCharacterController.mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer >();
                
            for (int i = 0; i < tSkinnedMeshRendererArray.Length; i++)
            {
                if(tSkinnedMeshRendererArray[i].gameObject.name.ToLower().Contains(_headKey) || tSkinnedMeshRendererArray[i].gameObject.name.ToLower().Contains(_bodyKey))
                {
                    // Reading .material gives the renderer its own material instance, so only this
                    // character's renderers change color, not the shared asset.
                    tSkinnedMeshRendererArray[i].material.color = gameData.GameDesignSkinColorByColor(characterType);   
                }
            }
        } 
    }
    /// <summary>
    /// 用贴图去替换皮肤
    /// </summary>

    public class GameDesignSkinColorByTextureCommand : Command
    {
        /// <summary>
        /// A name containing both keys goes through the head branch only, because the head test
        /// runs first.
        /// </summary>
        private static string _HeadKey = "head_";
        private static string _BodyKey = "body_";
        
        /// <summary>
        /// Both head and body textures are written to the main texture slot.
        /// </summary>
        private static string _HeadProperty = "_MainTex";
        private static string _BodyProperty = "_MainTex";
        
        [Inject]
        public GameCharacterTypes characterType { get; set; }
        
        [Inject]
        public GameCharacterController curCharacterController { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameDesignCharacterFinishedSignal gameDesignSkinColorFinishedSignal { get; set; }
    
        public override void Execute()
        {
            if(curCharacterController.mCharacterTrans == null)
            {
                Debug.LogError("character is null");    
                return;
            }
            SkinnedMeshRenderer[] tSkinnedMeshRendererArray = curCharacterController.mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer >();
                
            for (int i = 0; i < tSkinnedMeshRendererArray.Length; i++)
            {   
                if(tSkinnedMeshRendererArray[i].gameObject.name.ToLower().Contains(_HeadKey))
                {
                    if(tSkinnedMeshRendererArray[i].material.HasProperty(_HeadProperty))
                    {
                        // The texture currently in the slot is unloaded before the new one is
                        // assigned, so only the newly loaded texture stays referenced by this
                        // material.
                        Texture texture = tSkinnedMeshRendererArray[i].material.GetTexture(_HeadProperty);
                        if(texture != null)
                        {
                            Resources.UnloadAsset(texture);
                        }
                        
                        texture = null;
                        
                        // The design lookup maps RoleMegaTypes.Head to a Resources path, which
                        // GetTexture loads.
                        tSkinnedMeshRendererArray[i].material.SetTexture(_HeadProperty, GetTexture(gameData.GameDesignSkinColorByTexture(characterType)[RoleMegaTypes.Head]));    
                    }
                    else
                    {
                        Debug.LogError("can't find texture ");
                    }
                }
                else if(tSkinnedMeshRendererArray[i].gameObject.name.ToLower().Contains(_BodyKey))
                {
                    if(tSkinnedMeshRendererArray[i].material.HasProperty(_BodyProperty))
                    {
                        Texture texture = tSkinnedMeshRendererArray[i].material.GetTexture(_BodyProperty);
                        
                        if(texture != null)
                        {
                            Resources.UnloadAsset(texture);
                        }
                        
                        texture = null;
                        
                        // Same steps as the head branch, using the Body entry of the lookup.
                        tSkinnedMeshRendererArray[i].material.SetTexture(_BodyProperty,GetTexture(gameData.GameDesignSkinColorByTexture(characterType)[RoleMegaTypes.Body])  );    
                    }
                    else
                    {
                        Debug.LogError("can't find texture ");
                    }
                }
            }
            
            // Sent once after all renderers are handled, even if some lacked the property; not
            // sent when the early null-character return is taken.
            gameDesignSkinColorFinishedSignal.Dispatch();
        }
        
        /// <summary>
        /// Resources.Load returns null when no Texture exists at the path, which leaves the slot
        /// empty.
        /// </summary>
        public Texture GetTexture(string pPath)
        {
            return Resources.Load<Texture>(pPath);
        }
    }

	public class GameDesignSkinColorByColorSignal : Signal<GameCharacterTypes,GameCharacterController>
	{
		
	}

	public class GameDesignFaceliftSignal : Signal<GameCharacterTypes,GameCharacterController>
	{
	}

	public class GameDesignSkinColorByTextureSignal : Signal<GameCharacterTypes,GameCharacterController>
	{
	}

	public class GameDesignCharacterFinishedSignal : Signal
	{

	}
    
}
