/*
 * One redeemable code: its lookup hash, granted item and quantity, and an optional time window.
 */
using System;
using Quavarel;

public class UdRedeemCodeData {

    public UInt32 hash;

    public string item;
    public int quantity;

    public KoTimeWindow timeWindow;
}
