/*
 * Push-notification contract: Register starts registration, and two callbacks receive message text
 * and the device token.
 */
using System;

public interface IPushPlatform {
    void Register();
    void SetMessageCallback(Action<string> messageCallback);    
    void SetRegisteredCallback(Action<string> deviceTokenCallback);
}
