/*
 * Receives UDP datagrams on a system-assigned port and passes each datagram's bytes to the parent
 * view's ProcessShoe3dMessage on the UI thread. StartListener blocks in a loop that starts one
 * asynchronous receive at a time. It then waits on a semaphore that ReceiveCallback releases when
 * the receive finishes. The wait times out every second so the loop can end once
 * Application.Current is null. Stop sets the exit flag and releases the semaphore, so the loop
 * ends and closes the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Views
{
    class UdpPatternLoader
    {
        const int listenPort = 1234;
        Boolean DoExit;
        public UdpClient u;
        public IPEndPoint e;
        public int port;
        FabricView parent;
        Semaphore semaphore;

        public static void ReceiveCallback(IAsyncResult ar)
        {
            UdpPatternLoader pl = ar.AsyncState as UdpPatternLoader;

            // After Stop, the callback returns without releasing the semaphore, because Stop has
            // already released it.
            if(pl.DoExit)
                return;
            byte[] receiveBytes; 
             
            try 
            { 
                receiveBytes = pl.u.EndReceive(ar, ref pl.e); 
                ThreadingHelper.SyncToUiThread(() =>
                {
                    pl.parent.ProcessShoe3dMessage(receiveBytes);
                       
                }); 
            } 
            catch (SocketException excpt) 
            {
                var errorCode = excpt.SocketErrorCode;
            } 
            // This release also runs after a SocketException, so StartListener can still start the
            // next receive.
            pl.semaphore.Release();
        }

        public UdpPatternLoader(FabricView parent)
        {
            this.parent = parent;
            // The semaphore starts at zero, so each wait blocks until a receive completes or Stop
            // is called.
            this.semaphore = new Semaphore(0, 1);
            DoExit = false;
        }

        public void StartListener()
        {
            // Port 0 lets the system choose a free port, which is then stored in port.
            e = new IPEndPoint(IPAddress.Any, 0);
            u = new UdpClient(e);
            this.port =(int) u.Client.LocalEndPoint.GetPropertyValue("Port");

            while (!DoExit)
            {
                u.BeginReceive(new AsyncCallback(ReceiveCallback), this);
                while (true)
                { 
                    if (semaphore.WaitOne(1000))
                        break;
                    if (Application.Current != null) 
                        continue;
                    DoExit = true;
                    break;
                }
            }

            u.Close();
        }
        public void Stop()  
        {
            DoExit = true;
            this.semaphore.Release();
        }
    }
}
