namespace WeChatStandIn { }
