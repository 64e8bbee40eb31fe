/*
 * Process-wide key-value store held in a static dictionary that outlives any scene; the private
 * constructor leaves only the static methods.
 */
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
    public class SceneStateUtils
    {
            private SceneStateUtils(){
            }
            
            private static Dictionary<string, object> sceneSate = new Dictionary<string, object>();
            
            public static void SetSceneState(string key, object value) {
                    sceneSate[key] = value;
            }
            
            /// <summary>
            /// A key stored with a null value returns null, not defaultValue.
            /// </summary>
            public static object GetSceneState(string key, object defaultValue) { 
                    if (sceneSate.ContainsKey(key)) {
                            return sceneSate[key];
                    }
                    return defaultValue;
            }
    }
}
