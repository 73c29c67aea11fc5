using UnityEngine;
using System;

public class AudioButton : MonoBehaviour {

    public Action<AudioClip, int> mCallBack;
    AudioClip mAudioClip;
	bool mbPressed = false;
    const int mSamplingRate = 8000;
    int mAudioLength = 0;
    int mTotalAudioLength = 10;
    
    void Start ()
    {
	
	}

    void OnPress(bool isPressed)
    {
        
    }

    void OnClick()
    {
        
    }

    void OnDrag()
    {

        
    }

    void Update()
    {
        if (!mbPressed || mAudioClip == null)
            return;


        if (Microphone.IsRecording(null))
        {
            int pos = Microphone.GetPosition(null);
            mAudioLength = pos / mSamplingRate;
            if (mAudioLength > mTotalAudioLength)
            {
                if (mCallBack != null) 
                    mCallBack(mAudioClip, mAudioLength);
            
                UI.CloseWindow("AudioWindow", true);
                Microphone.End(null);
            }

            //这里是음량측정 코드입니다 그냥 延用하십시요~
            int size = 128;             // 정확한 측정을 위해서는 이 값을 높이면 된다. 128, 256이 주로 사용된다
            float[] levelData = new float[size]; 
            int micPosition = Microphone.GetPosition(null) - (size + 1);
            //micPosition <= 0   ===  你錄到頭啦
            if (micPosition > 0)
            {
                mAudioClip.GetData(levelData, micPosition);

                float MAXLIMITVOLUME = 100.0f;

                float maxVolume = 0;
                for (int i = 0; i < size; ++i)
                {
                    if (maxVolume < levelData[i])
                    {
                        maxVolume = levelData[i];                            // 얻어온 값 중 가장 큰 값을 maxVolume, 즉 마이크에 입력된 최대 음량으로 설정.
                    }
                }
                // 「0~1까지의 눈금을 1~99로 변화시킨다(퍼센트를 幻想한 값이다)
                maxVolume = maxVolume * (MAXLIMITVOLUME - 1.0f);
                //val = 0 은 極細的 not,  val = MAXLIMIT은 들리지 않은 みたいに,  적절한 값으로 변경한다
                maxVolume = maxVolume / (MAXLIMITVOLUME / 4.0f);

                AudioWindow kWindow = UI.GetWindow("AudioWindow") as AudioWindow;
                if (kWindow.IsOpen())
                {
                    kWindow.SetVolume(maxVolume + 1);
                }


            }
        
      
        }
    }

}
