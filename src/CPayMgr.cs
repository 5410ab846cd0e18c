/*
 * Eagerly created singleton that sends a payment amount to the server under "pay_add" and reads
 * the code field of the reply.
 */
using UnityEngine;

public class CPayMgr{
    private CPayMgr() { }
    private static CPayMgr _instance = new CPayMgr();
    public static CPayMgr Instance {
        get { return _instance; }
    }
    public void Pay(int rmb) {
        Server.Instance.SendToPlayer("pay_add",new object[]{rmb}, (json) =>{
                int code = json["code"].AsInt;
                if(code != 1){

                }else{
                    Debug.Log("233");
                }
        });
    }
}
