using STRINGS = stringFormat;
using SimpleJSON_Ex;
using System;
using UnityEngine;

public class addon_ralvaren_notice {


    public void Connect() {
        // No failure callback is passed, so a failed fetch is silent.
        addon.ins.ralvaren.Get_Notice(parse_notice, null);
    }
    public void parse_notice(JSONNode notice_root) {
        JSONNode notice = get_platform_notice(notice_root);
        receive_gift(notice);
    }
    
    private JSONNode get_platform_notice(JSONNode notice_root) {
        // Tester mode wins over godmod; live is used otherwise.
        if (Main.ins.BuildOptions.TesterMod)
            return notice_root["testermod"];
        else if(godmod.ins.isGodmod)
            return notice_root["godmod"];
        else
            return notice_root["live"];
    }
    private void receive_gift(JSONNode notice) {
        JSONNode gift = notice["gift"];
        // Read once before the loop; e.g. with 3 stored and keys 4, 2, 6, gifts 4 and 6 are
        // delivered and 6 is stored.
        int last_gift = (int)player.ins.www.last_gift_received;
        foreach(string id_string in gift.Keys) {
            // A key that is not an integer makes Int32.Parse throw, which stops delivery at that
            // point.
            int id = Int32.Parse(id_string);
            if (id > last_gift) {
                // 들어오지 않았으면 보냄
                // 그리고 마지막 준 기프트 아이디를 바꿈
                string mail_message = gift[id_string]["info"][addon_setting.lang_type_string];
                foreach(string key_mail in gift[id_string]["reward"].Keys) {
                    int reward_num =gift[id_string]["reward"][key_mail].AsInt;
                    player.ins.mail.Add(new CurNumPair(data.ins.currency.Get_Dic(key_mail), reward_num), mail_message);
                }
                player.ins.www.last_gift_received = Math.Max(id, player.ins.www.last_gift_received);
                Refresher.UI();
            }
        }
    }

    
}
