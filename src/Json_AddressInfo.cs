/*
 * Serializable shape for a contact name, WeChat id, address and phone.
 */
using System;
using UnityEngine;

[Serializable]
public class Json_AddressInfo
{
    public string name;
    public string wechatId;
    public string address;
    public string phone;
}
