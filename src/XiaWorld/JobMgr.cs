/*
 * Holds the job definitions and all live jobs. Init loads every JobDef XML under Settings/JobDef
 * into a static table, reloading only when none is loaded yet or a settings reload is requested.
 * CreateJob takes a pooled instance for the named job, or builds one from the definition's
 * DriverClass by reflection, and Init's it with the next ID from sID. RegisterJob makes a job
 * findable by ID, and RemoveJob unregisters it and returns it to the per-name pool. Save keeps
 * only unfinished jobs with a worker, and Load and AfterLoad restore them along with the ID
 * counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using XiaWorld.SaveLoad;

namespace XiaWorld {
    public class JobMgr : IManagerModule
    {
        #region Static
        public static JobMgr Instance {
            get;
            private set;
        }
        /// <summary>
        /// Static, so the definitions outlive a JobMgr instance. Keyed by def Name, so the same
        /// name in two files makes Add throw.
        /// </summary>
        static Dictionary<string, JobDef> JobDefs = null;
       

        
        #endregion

     

        public override bool PreInit {
            get {
                return true;
            }
        }

        public override string Desc {
            get {
                return TFMgr.Get("工作与劳动");
            }
        }

        public FunDefine fundefine;

        /// <summary>
        /// Next job ID. Starting at 1 keeps 0 free for "no parent", and it is saved so IDs stay
        /// unique after a load.
        /// </summary>
        int sID = 1;
        Dictionary<int, JobBase> m_mapJobs = new Dictionary<int,JobBase>();

        /// <summary>
        /// Removed jobs waiting for reuse, by definition name.
        /// </summary>
        Dictionary<string, List<JobBase>> m_mapJobCache = new Dictionary<string, List<JobBase>>();

        public JobMgr()
        {
            
        }


        public JobDef GetDef(string name)
        {
            // Throws for an unknown name.
            return JobDefs[name];
        }

        /// <summary>
        /// Reuses the most recently pooled instance. Otherwise it creates the DriverClass type from
        /// namespace XiaWorld, where the type lookup ignores case and throws when no type matches.
        /// </summary>
        JobBase GetJobClass(string name)
        {
            List<JobBase> list = null;
            if(m_mapJobCache.TryGetValue(name, out list) &&
                list.Count > 0) {
                JobBase job = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
                return job;
            }
            JobDef def = JobDefs[name];
            Type type = Type.GetType("XiaWorld." + def.DriverClass, true, true);
            JobBase job1 = (JobBase)Activator.CreateInstance(type);
            return job1;
        }

        
        public JobBase CreateJob(string name, Command cmd = null, params object[] param)
        {

            // Kept outside the try, so an unknown name throws to the caller. Later failures are
            // logged, leaving null or a partly set-up job. The job is not registered here.
            JobDef def = JobDefs[name];
            JobBase job1 = null;
            try {
                job1 = GetJobClass(name);
                job1.CMD = cmd;
                job1.Init(def, sID++, param);
            } catch(Exception ex) {
                KLog.Err(ex.ToString());
                
            }
            return job1;
        }

        

        public void RegisterJob(JobBase job)
        {
            // A job whose ID is already registered is ignored.
            if(!m_mapJobs.ContainsKey(job.ID)){
                m_mapJobs.Add(job.ID, job);
            }
            
        }

        public JobBase FindJobByID(int id)
        {
            JobBase job = null;
            m_mapJobs.TryGetValue(id, out job);
            return job;
        }

        public override void Save(SL_GAME data)
        {
            SL_JOBS sdata = new SL_JOBS();
            data.Jobs = sdata;
            sdata.JobID = sID;
            foreach(var kv in m_mapJobs) {
                // Finished jobs and jobs with no worker are not saved.
                if(kv.Value.IsFinished ||
                    kv.Value.Worker == null) {
                    continue;
                }
                sdata.jobs.Add(kv.Value);
                
            }
        
        }


        public override IEnumerator Load(SL_GAME data)
        {
            
            foreach(var job in data.Jobs.jobs) {
                // A loaded job replaces any entry with the same ID.
                m_mapJobs[job.ID] = job;
            }

            sID = data.Jobs.JobID;
            yield break;
        }

        public override void AfterLoad(SL_GAME data)
        {
            foreach(var job in data.Jobs.jobs) {
                job.AfterLoad();
            }
            base.AfterLoad(data);
        }

        public void RemoveJob(JobBase job)
        {
            // Only a job that was registered is pooled, so removing it twice does not pool it
            // twice. A job without a def is not pooled.
            if(m_mapJobs.Remove(job.ID)){
                if(job.jobdef != null) {
                    List<JobBase> list = null;
                    if(!m_mapJobCache.TryGetValue(job.jobdef.Name, out list)) {
                        list = new List<JobBase>();
                        m_mapJobCache[job.jobdef.Name] = list;
                    }
                    list.Add(job);
                }
               
            }

            job = null;
        }

        public override void Init()
        {
            Instance = this;
            fundefine = new FunDefine();
            fundefine.Init();
            if(JobDefs == null || GameWatch.Instance.ReloadSettings) {
                KLog.Log(KLogLevel.XML, "Load JobDef");
                JobDefs = new Dictionary<string, JobDef>();
                var ss = Directory.GetFiles(GFileUtil.LocateFile("Settings/JobDef"), "*.xml", SearchOption.AllDirectories);
                for(int i = 0; i < ss.Length; i++) {
                    string xml = GFileUtil.ReadTXT(ss[i].Replace("\\", "/"), true);
                    // Empty files are skipped.
                    if(xml.Length == 0) {
                        continue;
                    }
                    
                    XmlSerializer xs = new XmlSerializer(typeof(JobDefs));
                    JobDefs pawnHealthDef = (JobDefs)xs.Deserialize(new StringReader(xml));
                    foreach(var def in pawnHealthDef.Defs) {
                        JobDefs.Add(def.Name, def);
                    }
                }

                ModsMgr.Instance.DoXmlDefsLanguage("Settings/JobDef", JobDefs);
                KLog.Log(KLogLevel.XML, "Load JobDef Count:" + JobDefs.Count);
            }
            
        
          
        }

        public override void Destroy()
        {
            Instance = null;
        }


    }

    
}
