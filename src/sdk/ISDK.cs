/*
 * Declares SDK operations: every action takes a Data argument, while getConfig returns a Config.
 */
namespace sdk{
    public interface ISDK
    {
        Config getConfig();
        void init(Data data);
        void login(Data data);
        void logout(Data data);
        void pay(Data data);
        void create(Data data);
        void upgrade(Data data);
        void enter(Data data);
        void exit(Data data);
    }
}
