/*
 * Persistence manager that stores its save file in a folder named after the email in loginDataSO.
 * When no email is set, it falls back to the base save folder name. Save and load both resolve the
 * folder first, then call MMSaveLoadManager, and then raise the matching persistence event.
 */
using MoreMountains.Tools;
using System;
using UnityEngine;

    public class MMPersistanceManagerExtended : MMPersistenceManager
    {
        [Tooltip("the data that stores the user email, in order to create the folder where the data is stored")]
        public LoginDataSO loginDataSO;

        protected string _userFolderName;

        public override void SaveFromMemoryToFile()
        {
            // The folder is resolved on every call, so a changed email takes effect at the next
            // save.
            SetUserNameFolder();

            MMSaveLoadManager.Save(
                new MMPersistenceManagerData
                {
                    PersistenceID = this.PersistenceID,
                    SaveDate = DateTime.Now.ToString(),
                    SceneDatas = this.SceneDatas
                },
                DetermineSaveName(), 
                _userFolderName);
            MMPersistenceEvent.Trigger(MMPersistenceEventType.DataSavedFromMemoryToFile, this.PersistenceID);
        }

        public override void LoadFromFileToMemory()
        {
            SetUserNameFolder();

            MMPersistenceManagerData data = (MMPersistenceManagerData)(MMSaveLoadManager.Load(
                typeof(MMPersistenceManagerData), 
                DetermineSaveName(), 
                _userFolderName));

            // If there is no file or no scene data, the data already in memory is kept. The loaded
            // event is raised in either case.
            if (data != null && data.SceneDatas != null)
            {
                this.SceneDatas = new DictionaryStringSceneData();
                this.SceneDatas = data.SceneDatas;
            }
            MMPersistenceEvent.Trigger(MMPersistenceEventType.DataLoadedFromFileToMemory, this.PersistenceID);
        }

        /// <summary>
        /// Callers of GetUserFolderName get the same folder that saves and loads use.
        /// </summary>
        public override string GetUserFolderName()
        {
            SetUserNameFolder();
            return _userFolderName;
        }

        protected virtual void SetUserNameFolder()
        {
            // A null or empty email uses _saveFolderName; any other email is used as the folder
            // name exactly as written.
            if (!string.IsNullOrEmpty(loginDataSO.userEmail))
            {
                _userFolderName = loginDataSO.userEmail;
                return;
            }
            _userFolderName = _saveFolderName;
        }

    }
